namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// Used to bind an enumerate type to a combbo box.
    /// Example : drpShareType.DataSource = new EnumeratedDataSource(typeof(SyncDataType));
    ///           drpShareType.ValueMember = "EnumValue";
    ///           drpShareType.DisplayMember = "Data";
    /// </summary>
    public class EnumeratedDataSource
    {

        /// <summary>holds the data that will be displayed.</summary>
        private string m_Data;

        /// <summary>holds the data values that will be displayed.</summary>
        private int m_EnumValue;

        /// <summary>
        /// Constructor of the EnumeratedDataSource class.
        /// </summary>
        /// <param name="Data">The name of the enumerated type.</param>
        /// <param name="EnumValue">The value of the enumerated type.</param>
        public EnumeratedDataSource(string Data, int EnumValue)
        {
            // Both values are fixed at construction; neither property has a setter.
            this.m_Data = Data;
            this.m_EnumValue = EnumValue;
        }

        /// <summary>Property that returns the data that will be displayed as string.</summary>
        public string Data
        {
            // Data and EnumValue are bound by name through DisplayMember and ValueMember, so
            // renaming either property breaks the binding only at run time.
            get
            {
                return this.m_Data;
            }
        }

        /// <summary>Property that returns the value of the enumerated type as int.</summary>
        public int EnumValue
        {
            get
            {
                return this.m_EnumValue;
            }
        }
    }
}
