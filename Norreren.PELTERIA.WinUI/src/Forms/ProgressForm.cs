/*
 * Shows a topmost window with an animated bar and one or two message labels, and closes it when
 * work ends, when a cancel is confirmed or when a publisher event asks. Static DisplayProgressForm
 * stores its settings in static fields and starts a background STA thread that builds and shows
 * the form. The instance method RunMethod starts a worker thread that calls a method by name
 * through reflection, then shows the form on the calling thread; the worker closes the form when
 * it finishes. The static progressForm reference and UpdateFormDel are shared, so the class tracks
 * one form at a time. Other threads change the labels through UpdateForm, which waits for the
 * window handle and marshals the change with Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Norreren.Logging;
using Norreren.ControlLib;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Publisher;

namespace Norreren.PELTERIA.WinUI.Forms
{
    public class ProgressForm : SubscriberForm
    {        
        #region Member variables
        /// <summary>
        /// Read by OnForm_Load and UpdateControlPositions; while true the button panel shows and
        /// the form keeps its designer size.
        /// </summary>
        private static bool m_cancelBtVisible = false;
        /// <summary>
        /// Empty text lets a cancel close the form with no question; any other text is shown first
        /// in a Yes/No box.
        /// </summary>
        private static String m_warningMessage = "";

        /// <summary>
        /// Set by each constructor and by DisplayForm, and cleared by CloseForm or by DisplayForm's
        /// finally block.
        /// </summary>
        public static ProgressForm progressForm = null;
        /// <summary>
        /// Set true once DisplayForm has built a form, and false by CloseForm or when DisplayForm's
        /// finally block clears its own form.
        /// </summary>
        public static bool UpdateControls = false;

        private Label lbNotification1;
        private Label lbNotification2;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Target and arguments are stored by RunMethod so the worker thread's parameterless entry
        /// point can reach them.
        /// </summary>
        private object m_target;
        private object[] m_args;
        private static String m_title;
        private static LayoutType m_layoutType;
        private static String m_defaultMessage;
        private String m_methodName;
        /// <summary>
        /// Set on the worker thread by CallMethod; RunMethod rethrows it after the form has been
        /// shown and closed.
        /// </summary>
        private Exception m_methodException;
        private TimelessProgressBar timelessProgressBar;
        private Thread executeMethodThread;
        /// <summary>
        /// Rebound to the newest instance's UpdateProgressForm by each constructor; UpdateForm
        /// invokes it through progressForm.
        /// </summary>
        public static UpdateProgressFormDelegate UpdateFormDel = null;

        private static Thread displayProgressFormThread = null;
        #endregion

        #region Event handlers
        /// <summary>
        /// Raised only from CancelForm, after any warning question has been answered Yes.
        /// </summary>
        public event CancelButtonPushedEventHandler CancelButtonPushed;
        #endregion

        #region Data member methods
        /// <summary>
        /// True makes DisplayForm call ShowDialog, which blocks the showing thread until the form
        /// closes; false calls Show.
        /// </summary>
        public bool m_displayModal = true;
        
        #endregion

        #region Constructors
        /// <summary>
        /// Uses none of the static settings: the labels stay empty and both are shown.
        /// </summary>
        private ProgressForm()
        {
            InitializeComponent();
            progressForm = this;
            UpdateControlPositions(LayoutType.TwoLabels);            
            UpdateFormDel   = new UpdateProgressFormDelegate(UpdateProgressForm);                                
        }

        /// <summary>
        /// Used by DisplayForm with the static settings stored by DisplayProgressForm.
        /// </summary>
        private ProgressForm(String title, LayoutType layoutType, String defaultMessage, String warningMessage)
        {
            InitializeComponent();
            progressForm = this;
            m_displayModal = true;
            this.lbNotification1.Text = defaultMessage;
            m_warningMessage = warningMessage;
            this.Text = title;
            UpdateControlPositions(layoutType);
            UpdateFormDel = new UpdateProgressFormDelegate(UpdateProgressForm);
        }
        #endregion
        /// <summary>
        /// The cancel flag is static, so it must be set before the form loads; DisplayProgressForm
        /// sets it before starting the display thread.
        /// </summary>
        protected override void OnForm_Load(object sender, EventArgs e)
        {
            if (m_cancelBtVisible)
            {
                this.pnlButtons.Visible = true;
            }
            else
            {
                this.pnlButtons.Visible = false;
            }
        }


        #region Static methods
        /// <summary>
        /// The settings go into static fields because the thread entry point DisplayForm takes no
        /// arguments.
        /// </summary>
        public static void DisplayProgressForm(String title, LayoutType layoutType, String defaultMessage, bool cancelBtVisible, String warningMessage)
        {
            m_title = title;
            m_layoutType = layoutType;
            m_cancelBtVisible = cancelBtVisible;
            m_defaultMessage = defaultMessage;
            m_warningMessage = warningMessage;
            DisplayProgressFormThread();

            // Polls every 5 ms until a form reference exists; it is set in the constructor, before
            // the handle is created, which is why UpdateForm and CloseForm wait for
            // IsHandleCreated. If an earlier form is still referenced, the loop exits at once.
            while (progressForm == null)
            {
                Thread.Sleep(5);
            }
        }
        #endregion

        #region InitializeComponent
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                executeMethodThread = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbNotification1 = new System.Windows.Forms.Label();
            this.lbNotification2 = new System.Windows.Forms.Label();
            this.timelessProgressBar = new global::Norreren.PELTERIA.Shared.TimelessProgressBar();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlButtons.Location = new System.Drawing.Point(0, 124);
            this.pnlButtons.Size = new System.Drawing.Size(330, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(232, 8);
            this.btnCancel.Click += new EventHandler(this.onCancelClick);
            // 
            // lbNotification1
            // 
            this.lbNotification1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbNotification1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNotification1.Location = new System.Drawing.Point(24, 48);
            this.lbNotification1.Name = "lbNotification1";
            this.lbNotification1.Size = new System.Drawing.Size(280, 41);
            this.lbNotification1.TabIndex = 1;
            // 
            // lbNotification2
            // 
            this.lbNotification2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbNotification2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNotification2.Location = new System.Drawing.Point(24, 89);
            this.lbNotification2.Name = "lbNotification2";
            this.lbNotification2.Size = new System.Drawing.Size(280, 18);
            this.lbNotification2.TabIndex = 3;
            // 
            // timelessProgressBar
            // 
            this.timelessProgressBar.BorderStyle = System.Windows.Forms.Border3DStyle.Adjust;
            this.timelessProgressBar.CycleSpeed = 2000;
            this.timelessProgressBar.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timelessProgressBar.ForeColor = System.Drawing.Color.SteelBlue;
            this.timelessProgressBar.Location = new System.Drawing.Point(8, 16);
            this.timelessProgressBar.Name = "timelessProgressBar";
            this.timelessProgressBar.ShapeSize = 7;
            this.timelessProgressBar.ShapeSpacing = 20;
            this.timelessProgressBar.ShapeToDraw = global::Norreren.PELTERIA.Shared.ElementStyle.Dash;
            this.timelessProgressBar.Size = new System.Drawing.Size(320, 23);
            this.timelessProgressBar.TabIndex = 4;
            this.timelessProgressBar.Text = "timelessProgressBar";
            // 
            // ProgressForm
            // 
            this.ClientSize = new System.Drawing.Size(330, 164);
            this.ControlBox = false;
            this.Controls.Add(this.timelessProgressBar);
            this.Controls.Add(this.lbNotification1);
            this.Controls.Add(this.lbNotification2);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Progress Indicator";
            this.TopMost = true;
            this.Controls.SetChildIndex(this.lbNotification2, 0);
            this.Controls.SetChildIndex(this.lbNotification1, 0);
            this.Controls.SetChildIndex(this.timelessProgressBar, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #region RunMethod

        #region RunMethod
        /// <summary>
        /// Displays progress bar form along with initial messages.
        /// A thread is initialized to execute the method passed in.
        /// 
        /// </summary>
        /// <param name="target">object containing the method to be called</param>
        /// <param name="methodName">name of the method to be called</param>
        /// <param name="args">object arguments to be passed to the method writing data to pelteria</param>
        public void RunMethod(object target, String methodName, object[] args)
        {
            // DisplayForm builds and shows a new form from the static settings, not this instance.
            // With modal display it returns only when that form closes; the worker closes it after
            // CallMethod, so an exception stored by then is rethrown here.
            this.m_target = target;
            this.m_methodName= methodName;
            this.m_args      = args; 
            RunMethodThread();                         
            if (m_methodException != null)
                throw m_methodException;
        }
        #endregion
        #region RunMethodThread       
        /// <summary>
        /// Run methodName thread - main thread runs in background to display progress bar form,
        /// a second thread executes the method passed in.
        /// </summary>
        private void RunMethodThread()
        {
            executeMethodThread = new Thread(new ThreadStart(ExecuteMethod));

            executeMethodThread.Name = "Execute target method";              
            executeMethodThread.Start();
            DisplayForm();  
        }
        #endregion

        #region DisplayProgressFormThread
        private static void DisplayProgressFormThread()
        {
            displayProgressFormThread = new Thread(new ThreadStart(DisplayForm));
            displayProgressFormThread.IsBackground   = true;
            // Windows Forms windows need a single-threaded apartment; IsBackground keeps this
            // thread from holding the process open.
            displayProgressFormThread.ApartmentState = ApartmentState.STA;
            displayProgressFormThread.Name = "Display progress form";
            displayProgressFormThread.Start();            
        }
        #endregion
        #region DisplayForm
        /// <summary>
        /// Runs on whichever thread calls it, and ShowDialog runs the message loop there. All
        /// exceptions are swallowed; ResetAbort lets an aborted thread end normally.
        /// </summary>
        private static void DisplayForm()
        {
            ProgressForm form = null;
            try
            {
                ProgressForm.progressForm = form = new ProgressForm(m_title, m_layoutType, m_defaultMessage, m_warningMessage);

                UpdateControls = true;
                if (progressForm.m_displayModal)
                {
                    progressForm.ShowDialog();
                }
                else
                {
                    progressForm.Show();                    
                }
            }

            catch (ThreadInterruptedException)
            {
            }

            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                    // Clears the shared reference only if it still points at this form, so a newer
                    // form created meanwhile stays tracked and UpdateControls is reset only then.
                    if (Interlocked.CompareExchange(ref progressForm, null, form) == form)
                    {
                        UpdateControls = false;
                    }
                }
            }
        }
        #endregion
        #region CloseForm
        /// <summary>
        /// Callable from any thread: it waits for the handle, then has the UI thread run Close.
        /// Errors are ignored, and the static state is reset in every case.
        /// </summary>
        public static void CloseForm()
        {
            if (progressForm == null) return;
            try
            {
                while (!progressForm.IsHandleCreated)
                {
                    Thread.Sleep(50);
                }
                progressForm.Invoke(new MethodInvoker(progressForm.Close));                        
                
            }
            catch (Exception){}
            finally
            {
                progressForm                    = null;
                displayProgressFormThread       = null;
                UpdateControls                  = false;
            }            
        }
        #endregion
        #region ExecuteMethod
        /// <summary>
        /// The finally block closes the form on every path, which ends the modal dialog shown by
        /// RunMethod; an interrupt just ends the thread.
        /// </summary>
        private void ExecuteMethod()
        {
            try
            {
                CallMethod();
            }
            catch (ThreadInterruptedException)
            {
                return;
            }
            finally
            {
                CloseForm();                      
            }
        }
        #endregion
        #region CallMethod
        /// <summary>
        /// Looks up a public method by name on the target object's runtime type and calls it. Any
        /// exception other than a thread interrupt is kept, and RunMethod throws it to its caller.
        /// </summary>
        private void CallMethod()
        {
            try
            {                
                Type t = m_target.GetType();                
                // Returns null when no public method has this name, and then nothing is called and
                // no error is stored; overloads make GetMethod throw AmbiguousMatchException,
                // which the general catch stores.
                MethodInfo mi = t.GetMethod(m_methodName);
                if (mi != null)
                {                                        
                    // An exception thrown inside the called method arrives wrapped in
                    // TargetInvocationException.
                    t.InvokeMember(m_methodName, BindingFlags.InvokeMethod, null, m_target, m_args);                    
                }                                                                          
            }
            catch (ThreadInterruptedException e)
            {                
                // Rethrown so ExecuteMethod can end quietly instead of storing it as a method
                // failure.
                throw e;
            }            
            catch (Exception e)
            {                
                m_methodException = e;
            }
        }
        #endregion
        #endregion

        #region Static Methods
        public static void UpdateForm(String[] args)
        {                                    
            // Wrapping the array makes Invoke pass it as the delegate's single parameter instead
            // of spreading its elements as arguments.
            Object[] objArray = new Object[1];
            objArray[0]       = args;

            while (!progressForm.IsHandleCreated)
            {
                Thread.Sleep(50);
            }

            // Invoke blocks this thread until the UI thread has run UpdateProgressForm.
            progressForm.Invoke(ProgressForm.UpdateFormDel, objArray);                                    
        }
        #endregion

        #region Instance Methods
        /// <summary>
        /// Acts on the shared progressForm, not on this instance. Null or empty input hides the
        /// second label and keeps the texts; one element sets the first label, two set both, and
        /// three or more change nothing.
        /// </summary>
        public void UpdateProgressForm(String[] args)
        {
            if (progressForm == null) return;
            
            if (args == null || args.Length == 0)
            {                
                progressForm.UpdateControlPositions(LayoutType.OneLabel);
                return;
            }

            if (args.Length == 1)
            {                
                progressForm.lbNotification1.Text = args[0];               
            }
            if (args.Length == 2)
            {                
                progressForm.lbNotification1.Text = args[0];
                progressForm.lbNotification2.Text = args[1];
            }            
        }
        #endregion 
        /// <summary>
        /// Only resizes when the cancel panel is hidden: OneLabel gives 320x112 and TwoLabels gives
        /// 320x128; any other layout value changes nothing.
        /// </summary>
        private void UpdateControlPositions(LayoutType layoutType)
        {
            if (layoutType == LayoutType.OneLabel)
            {
                this.lbNotification2.Visible = false;
                if (!m_cancelBtVisible)
                {
                    this.Size = new Size(320, 112);
                }                
            }
            if (layoutType == LayoutType.TwoLabels)
            {
                this.lbNotification2.Visible = true;
                if (!m_cancelBtVisible)
                {
                    this.Size = new Size(320, 128);
                }

            }
        }

        private void onCancelClick(object sender, EventArgs e)
        {
            this.CancelForm();
        }

        /// <summary>
        /// Only ProgressEvent is handled. Update puts Data, converted to a string, in the first
        /// label and Name in the second; Cancelled goes through the cancel question; Displayed
        /// closes the form; Closed does nothing.
        /// </summary>
        public override void EventRaise(PublisherEvent newEvent)
        {
            PublisherEvent publisherEvent = newEvent;
                        
            if (publisherEvent is ProgressEvent)
            {
                ProgressEvent progressEvent = (ProgressEvent)publisherEvent;
                if(progressEvent.FormState.Equals(ProgressFormState.Update))
                {
                    ProgressForm.UpdateForm(new String[] { Convert.ToString(newEvent.Data), newEvent.Name});
                }
                else if (progressEvent.FormState.Equals(ProgressFormState.Cancelled))
                {
                    CancelForm();
                }
                else if (progressEvent.FormState.Equals(ProgressFormState.Displayed))
                {
                    ProgressForm.CloseForm();
                }
                else if (progressEvent.FormState.Equals(ProgressFormState.Closed))
                {                    
                }
            }
        }

        private void CancelForm()
        {
            // Defaults to Yes, so with no warning text the handlers run and the form closes at
            // once; answering No leaves the form open and raises nothing.
            DialogResult response = DialogResult.Yes;                            
            
            if (m_warningMessage != "")
            {
                response = MessageBox.Show(m_warningMessage, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }

            if (response == DialogResult.Yes)
            {
                if (CancelButtonPushed != null)
                {
                    CancelButtonPushed(this, new EventArgs());
                }

                CloseForm();
            }
        }
    }
}
