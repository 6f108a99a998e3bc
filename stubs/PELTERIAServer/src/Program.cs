// Stand-in for the remote PELTERIA server (the handheld sync server that cannot be had).
// A small HTTP server on 127.0.0.1: `mono PELTERIAServer.exe <port> [dataDir]`.
// It keeps, per PELTERIA user (a folder under dataDir), what the sync engine uploads and delivers
// the handheld changes queued in that user's outbox folder. The wire form is the one
// Norreren.PELTERIA.CommunicationManager.PELTERIAHttpManager uses: POST <server url><Action>,
// HTTP Basic credentials, XML body; refusals as 401 (credentials), 402 (subscription expired),
// 403 (mobile access disabled).
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace PELTERIAServer
{
    public class Program
    {
        private static string dataDir;
        private static readonly object padlock = new object();

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PELTERIAServer.exe <port> [dataDir]");
                return 1;
            }
            int port = int.Parse(args[0]);
            dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PELTERIAServerData");
            Directory.CreateDirectory(dataDir);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("PELTERIA server stand-in listening on http://127.0.0.1:" + port + "/ data: " + dataDir);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    lock (padlock)
                    {
                        Handle(context);
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    // A reply that fails too (the listener may have answered and closed it already, e.g. 411
                    // for a POST without a length) must not end the stand-in.
                    try { Reply(context, 500, ex.Message); } catch (Exception) { }
                }
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string action = path.Substring(path.LastIndexOf('/') + 1);
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + action + " " + body.Length + " bytes");

            string userName, password;
            if (!ReadCredentials(request, body, out userName, out password))
            {
                Reply(context, 401, "No credentials");
                return;
            }
            XmlDocument record = LoadAccount(userName, password);
            if (GetField(record, "Password") != password)
            {
                Reply(context, action == "TestLogin" ? 200 : 401, action == "TestLogin" ? "false" : "Authorization failed");
                return;
            }

            switch (action)
            {
                case "AccountStatus":
                    Reply(context, 200, AccountStatusXml(record));
                    return;
                case "TestLogin":
                    Reply(context, 200, "true");
                    return;
                case "SubscriberLoginServlet":
                    Reply(context, 200, UserStatisticsXml(userName, record));
                    return;
                case "ResetPassword":
                    SetField(record, "Password", body);
                    record.Save(Path.Combine(UserDir(userName), "account.xml"));
                    Reply(context, 200, "true");
                    return;
            }

            if (GetField(record, "Expired") == "true")
            {
                Reply(context, 402, "Subscription expired");
                return;
            }
            if (GetField(record, "IsMobileDisabled") == "true")
            {
                Reply(context, 403, "Mobile access disabled");
                return;
            }

            string dir = UserDir(userName);
            switch (action)
            {
                case "SendConfigData":
                    File.WriteAllText(Path.Combine(dir, "config.xml"), body, Encoding.UTF8);
                    Reply(context, 200, "true");
                    break;
                case "SendData":
                    StoreUpload(dir, body);
                    Reply(context, 200, "OK");
                    break;
                case "ReceiveData":
                    Reply(context, 200, NextReply(dir, record, body));
                    break;
                default:
                    Reply(context, 404, "Unknown action " + action);
                    break;
            }
        }

        private static string UserDir(string userName)
        {
            string dir = Path.Combine(dataDir, userName);
            Directory.CreateDirectory(Path.Combine(dir, "outbox"));
            Directory.CreateDirectory(Path.Combine(dir, "uploads"));
            return dir;
        }

        /// <summary>
        /// The user's record; a user seen for the first time is stored with the password given
        /// and the unpaid tier.
        /// </summary>
        private static XmlDocument LoadAccount(string userName, string password)
        {
            string file = Path.Combine(UserDir(userName), "account.xml");
            XmlDocument account = new XmlDocument();
            if (File.Exists(file))
            {
                account.Load(file);
                return account;
            }
            account.LoadXml("<Account><Password/><AccountTypeName>Free</AccountTypeName><SecurityPurchased>false</SecurityPurchased>"
                + "<PELTERIAPlusType>none</PELTERIAPlusType><Expired>false</Expired><IsMobileDisabled>false</IsMobileDisabled></Account>");
            SetField(account, "Password", password ?? "");
            account.Save(file);
            return account;
        }

        private static string GetField(XmlDocument doc, string name)
        {
            XmlNode node = doc.DocumentElement[name];
            return node == null ? null : node.InnerText;
        }

        private static void SetField(XmlDocument doc, string name, string value)
        {
            XmlNode node = doc.DocumentElement[name];
            if (node == null)
            {
                node = doc.DocumentElement.AppendChild(doc.CreateElement(name));
            }
            node.InnerText = value;
        }

        private static string AccountStatusXml(XmlDocument record)
        {
            return "<DTOAccountStatusResponse><PELTERIAAccountTypeName>" + GetField(record, "AccountTypeName")
                + "</PELTERIAAccountTypeName><SecurityPurchased>" + GetField(record, "SecurityPurchased")
                + "</SecurityPurchased><PELTERIAPlusType>" + GetField(record, "PELTERIAPlusType")
                + "</PELTERIAPlusType><IsAccountExistOnServer>true</IsAccountExistOnServer><IsMobileDisabled>"
                + GetField(record, "IsMobileDisabled") + "</IsMobileDisabled></DTOAccountStatusResponse>";
        }

        /// <summary>
        /// The console's User Statistics page: the user's account and what the handheld's
        /// copy of the data holds.
        /// </summary>
        private static string UserStatisticsXml(string userName, XmlDocument record)
        {
            string dir = UserDir(userName);
            XmlDocument copy = LoadCopy(dir, false);
            StringBuilder page = new StringBuilder("<UserStatistics>\n<User>" + userName + "</User>\n<AccountTypeName>"
                + GetField(record, "AccountTypeName") + "</AccountTypeName>\n");
            foreach (string item in new string[] { "ContactInfo", "Activity", "NotesHistory", "Opportunity", "SecondaryContact" })
            {
                page.Append("<" + item + "Count>" + copy.GetElementsByTagName(item).Count + "</" + item + "Count>\n");
            }
            page.Append("<Uploads>" + Directory.GetFiles(Path.Combine(dir, "uploads")).Length + "</Uploads>\n</UserStatistics>");
            return page.ToString();
        }

        /// <summary>
        /// Keeps the uploaded chunk and applies it to the handheld's copy of the data
        /// (handheld.xml). A chunk with Flush=true replaces the copy (send all / erase).
        /// </summary>
        private static void StoreUpload(string dir, string body)
        {
            string uploads = Path.Combine(dir, "uploads");
            File.WriteAllText(Path.Combine(uploads, (Directory.GetFiles(uploads).Length + 1).ToString("D5") + ".xml"), body, Encoding.UTF8);

            XmlDocument chunk = new XmlDocument();
            chunk.LoadXml(body);
            XmlNode flush = chunk.DocumentElement["Flush"];
            XmlDocument copy = LoadCopy(dir, flush != null && flush.InnerText.ToLower() == "true");
            foreach (XmlElement contact in chunk.DocumentElement.SelectNodes("ContactInfo"))
            {
                Merge(copy.DocumentElement, contact);
            }
            copy.Save(Path.Combine(dir, "handheld.xml"));
        }

        private static XmlDocument LoadCopy(string dir, bool empty)
        {
            string file = Path.Combine(dir, "handheld.xml");
            XmlDocument copy = new XmlDocument();
            if (empty || !File.Exists(file))
            {
                copy.LoadXml("<handheld/>");
            }
            else
            {
                copy.Load(file);
            }
            return copy;
        }

        private static string BareID(XmlElement item)
        {
            string id = item.GetAttribute("ID");
            if (id.Length == 0)
            {
                id = item.GetAttribute("BBID");
            }
            return id.Length > 0 ? id.Substring(1) : "";
        }

        /// <summary>
        /// Applies one item (contact or child record) to the copy: D removes it, N and M replace
        /// its fields and child records but keep the stored child records they do not carry, U
        /// keeps its fields and applies its child records. IDs are stored without the type
        /// letter; an item the handheld created is stored under its BBID until the engine sends it
        /// back with its database ID.
        /// </summary>
        private static void Merge(XmlElement parent, XmlElement item)
        {
            string typed = item.GetAttribute("ID").Length > 0 ? item.GetAttribute("ID") : item.GetAttribute("BBID");
            string type = typed.Length > 0 ? typed.Substring(0, 1) : "N";
            string id = BareID(item);
            string bbid = item.GetAttribute("BBID").Length > 1 ? item.GetAttribute("BBID").Substring(1) : null;
            XmlElement existing = null;
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && node.Name == item.Name
                    && (((XmlElement)node).GetAttribute("ID") == id || ((XmlElement)node).GetAttribute("ID") == bbid))
                {
                    existing = (XmlElement)node;
                }
            }
            if (type == "D")
            {
                if (existing != null)
                {
                    parent.RemoveChild(existing);
                }
                return;
            }
            if (type == "U" && existing != null)
            {
                existing.SetAttribute("ID", id);
                foreach (XmlNode child in item.ChildNodes)
                {
                    if (child is XmlElement && ((XmlElement)child).HasAttribute("ID"))
                    {
                        Merge(existing, (XmlElement)child);
                    }
                }
                return;
            }
            XmlElement stored = parent.OwnerDocument.CreateElement(item.Name);
            foreach (XmlAttribute attribute in item.Attributes)
            {
                stored.SetAttribute(attribute.Name, attribute.Value);
            }
            stored.SetAttribute("ID", id);
            stored.RemoveAttribute("BBID");
            foreach (XmlNode child in item.ChildNodes)
            {
                if (child is XmlElement && ((XmlElement)child).HasAttribute("ID"))
                {
                    Merge(stored, (XmlElement)child);
                }
                else
                {
                    stored.AppendChild(parent.OwnerDocument.ImportNode(child, true));
                }
            }
            if (existing != null)
            {
                // the stored child records that the item does not carry stay
                foreach (XmlNode old in existing.ChildNodes)
                {
                    bool carried = !(old is XmlElement) || !((XmlElement)old).HasAttribute("ID");
                    foreach (XmlNode child in item.ChildNodes)
                    {
                        carried = carried || (child is XmlElement && child.Name == old.Name && ((XmlElement)child).HasAttribute("ID")
                            && BareID((XmlElement)child) == ((XmlElement)old).GetAttribute("ID"));
                    }
                    if (!carried)
                    {
                        stored.AppendChild(old.CloneNode(true));
                    }
                }
                parent.ReplaceChild(stored, existing);
            }
            else
            {
                parent.AppendChild(stored);
            }
        }

        /// <summary>
        /// One receive round: an AcknowledgeSync naming every contact of the chunk delivered last
        /// acknowledges it (it moves to outbox/acknowledged and enters the handheld copy); then the
        /// unacknowledged chunk is delivered again, or the next queued file, or an empty reply.
        /// </summary>
        private static string NextReply(string dir, XmlDocument record, string body)
        {
            string outbox = Path.Combine(dir, "outbox");
            string pendingFile = Path.Combine(dir, "pending.txt");
            string pending = File.Exists(pendingFile) ? File.ReadAllText(pendingFile) : "";

            if (pending.Length > 0 && body.Trim().Length > 0)
            {
                XmlDocument ack = new XmlDocument();
                ack.LoadXml(body);
                ArrayList acknowledged = new ArrayList();
                foreach (XmlNode node in ack.DocumentElement.ChildNodes)
                {
                    acknowledged.Add(node.InnerText);
                }
                XmlDocument delivered = new XmlDocument();
                delivered.Load(Path.Combine(outbox, pending));
                bool all = true;
                foreach (XmlElement contact in delivered.GetElementsByTagName("ContactInfo"))
                {
                    all = all && acknowledged.Contains(BareID(contact));
                }
                if (all)
                {
                    XmlDocument copy = LoadCopy(dir, false);
                    foreach (XmlElement contact in delivered.GetElementsByTagName("ContactInfo"))
                    {
                        Merge(copy.DocumentElement, contact);
                    }
                    copy.Save(Path.Combine(dir, "handheld.xml"));
                    Directory.CreateDirectory(Path.Combine(outbox, "acknowledged"));
                    File.Move(Path.Combine(outbox, pending), Path.Combine(Path.Combine(outbox, "acknowledged"), pending));
                    pending = "";
                }
            }
            if (pending.Length == 0)
            {
                string[] queued = Directory.GetFiles(outbox, "*.xml");
                Array.Sort(queued);
                if (queued.Length > 0)
                {
                    pending = Path.GetFileName(queued[0]);
                }
            }
            File.WriteAllText(pendingFile, pending);

            StringBuilder reply = new StringBuilder("<actsync><AccountTypeName>" + GetField(record, "AccountTypeName")
                + "</AccountTypeName><SecurityPurchased>" + GetField(record, "SecurityPurchased") + "</SecurityPurchased>");
            string sendAll = "false";
            StringBuilder contacts = new StringBuilder();
            if (pending.Length > 0)
            {
                XmlDocument queuedDoc = new XmlDocument();
                queuedDoc.Load(Path.Combine(outbox, pending));
                XmlNodeList sendAllNodes = queuedDoc.GetElementsByTagName("IsSetForSendAllData");
                if (sendAllNodes.Count > 0)
                {
                    sendAll = sendAllNodes[0].InnerText;
                }
                foreach (XmlElement contact in queuedDoc.GetElementsByTagName("ContactInfo"))
                {
                    contacts.Append(contact.OuterXml);
                }
            }
            reply.Append("<IsSetForSendAllData>" + sendAll + "</IsSetForSendAllData><Flush>false</Flush>");
            reply.Append(contacts.ToString());
            reply.Append("</actsync>");
            return reply.ToString();
        }

        private static bool ReadCredentials(HttpListenerRequest request, string body, out string userName, out string password)
        {
            userName = null;
            password = null;
            string header = request.Headers["Authorization"];
            if (header == null && request.ContentType == "application/x-www-form-urlencoded")
            {
                // The console's User Statistics page posts the login as form fields.
                foreach (string field in body.Split('&'))
                {
                    string[] nameValue = field.Split(new char[] { '=' }, 2);
                    if (nameValue.Length == 2 && nameValue[0] == "Username") userName = Uri.UnescapeDataString(nameValue[1]);
                    if (nameValue.Length == 2 && nameValue[0] == "Password") password = Uri.UnescapeDataString(nameValue[1]);
                }
                return userName != null && password != null;
            }
            if (header == null || !header.StartsWith("Basic "))
            {
                return false;
            }
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            int colon = pair.IndexOf(':');
            if (colon <= 0)
            {
                return false;
            }
            userName = pair.Substring(0, colon);
            password = pair.Substring(colon + 1);
            return true;
        }

        private static void Reply(HttpListenerContext context, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }
}
