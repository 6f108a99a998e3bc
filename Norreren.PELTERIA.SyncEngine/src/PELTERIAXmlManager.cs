/*
 * Turns a device's contacts, with their notes, activities, opportunities, opportunity products and
 * secondary contacts, into the sync request XML, and parses a server reply back into a
 * PELTERIADataHolder. It also builds a flat acknowledgement document and serializes a
 * DTOSyncConfig. The three Format methods share one StringBuilder behind
 * m_stringWriterWithEncoding: each writes into it, flushes, copies the text out and empties it for
 * the next call. Each entity writer clones the entity's Properties, lets WriteAttributes turn the
 * update type and ids into attributes and drop them from the clone, then writes the rest as child
 * elements. Reading goes through the reused m_doc, where readAttributesFromNode splits the
 * one-letter update type off the ID or BBID attribute again. Because the buffer and the document
 * are instance state, one instance must not run two calls at the same time.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.DomainModel;

using Norreren.Logging;

namespace Norreren.PELTERIA.SyncEngine
{
	/// <summary>
	/// Builds and reads the Xml exchanged during a sync.
	/// </summary>
	/// 
	public class PELTERIAXmlManager
	{
		/// <summary>
		/// Fixed header values that WriteHeader puts into every sync request; they come from these
		/// constants, not from configuration, so changing them changes every outgoing header.
		/// </summary>
		public const string XMLHEADER_TimeZone = "GMT";
		public const string XMLHEADER_DeviceType = "MWare";
		public const string XMLHEADER_Language = "English";

        /// <summary>
        /// One logger for all instances. The entity writers log a warning and carry on, while
        /// FormatConfigDataAsXml logs fatal and then rethrows.
        /// </summary>
        private static readonly Norreren.Logging.ILogger log = Norreren.Logging.LogManager.GetLogger("SyncEngine");
		
		/// <summary>
		/// Serializer for DTOSyncConfig that carries the member overrides from
		/// CreateCustomXmlSerializer. It is built once in the constructor and reused because the
		/// framework does not cache an XmlSerializer made with XmlAttributeOverrides, so a new one
		/// per call would generate serialization code every time.
		/// </summary>
		private XmlSerializer m_customXmlSerializer;

		/// <summary>
		/// Every XmlTextWriter from CreateXmlTextWriter, and the config serializer, writes through
		/// this one writer, so its backing builder is the only output buffer of the instance.
		/// </summary>
		private StringWriterWithEncoding m_stringWriterWithEncoding;
		/// <summary>
		/// Output buffer that all three Format methods read with ToString. Each of them empties it
		/// after copying the text out. Text left behind by one call would appear in front of the
		/// next document, including in front of its XML declaration.
		/// </summary>
		private StringBuilder m_stringBuilder;
		/// <summary>
		/// Writer for the current FormatUserDataAsXml or FormatAcknowledgeDataAsXml call. A new one
		/// replaces it on every call, and the private writers receive it as their xtw argument.
		/// </summary>
		private XmlTextWriter m_xtw;
		
		/// <summary>
		/// Parse target of ReadContactPackages, reused across calls. Each LoadXml replaces its
		/// whole content, so nothing from an earlier reply survives.
		/// </summary>
		private XmlDocument m_doc;

		/// <summary>
		/// Keys whose values go through ConvertToMWareDateFormat when written. Every test is
		/// IndexOf on this single string, which is a substring search. A key therefore counts as a
		/// date field if it occurs anywhere in the text: "Time" matches inside "ETime", and "Date"
		/// matches its own entry as well as "DueDate".
		/// </summary>
		private string dateTimeFields = "ETime;CTime;StartTime;Date;EndTime;DateCompleted;DueDate;MTime;DisplayDate;OpenDate;ActualCloseDate;EstimatedCloseDate";

		/// <summary>
		/// Create a new instance of PELTERIAXmlManager.
		/// </summary>
		public PELTERIAXmlManager()
		{
			// Built here rather than per call; see m_customXmlSerializer for the reason.
			m_customXmlSerializer = CreateCustomXmlSerializer();

			// Created once and kept, because the string writer below holds onto this very builder;
			// replacing the builder later would cut it off from the writer.
			m_stringBuilder = new StringBuilder();
			// Whatever any writer puts into this string writer is read back with
			// m_stringBuilder.ToString().
			m_stringWriterWithEncoding = new StringWriterWithEncoding(m_stringBuilder,Encoding.UTF8);

			m_doc = new XmlDocument();
			// With no resolver, LoadXml in ReadContactPackages does not fetch external DTDs or
			// entities that an incoming document refers to.
			m_doc.XmlResolver = null;
		}		

		/// <summary>
		/// Converts all the data available in the MWare device DB into Xml format, 
		/// so that the data can be send across the MWare server
		/// </summary>
		/// <returns></returns>
		public PELTERIAUserXmlData FormatUserDataAsXml(PELTERIADataHolder pelteriaDataHolder, string flush, PELTERIAPluginMode pluginMode, SyncConfig syncConfig,PELTERIAUser pelteriaUser)
		{
			// Produces one actsync document: the header fields, the SyncRemaining counts,
			// ContactCnt, then one ContactInfo per contact that is not "I", then the closing root
			// tag. The flush and pluginMode arguments go unchanged into the header text.
			PELTERIAUserXmlData hues = new PELTERIAUserXmlData();
			try
			{
			   // The new writer also writes the XML declaration, so the builder has to be empty at
			   // this point or the declaration would follow leftover text.
			   m_xtw = CreateXmlTextWriter();
			   // WriteHeader opens the actsync root and leaves it open. Everything written until
			   // the WriteEndElement below becomes a child of actsync.
			   WriteHeader(m_xtw, pluginMode.ToString(), SyncConfig.GetPluginVersion(), flush, SyncConfig.GetActVersion(), SyncConfig.GetOSName());
			   // Called outside the null check because it checks for null itself. With a null
			   // holder the document holds only the header fields.
			   WriteSyncRemainingDataInfo(m_xtw, pelteriaDataHolder);
			   if (pelteriaDataHolder != null)
			   {
				   // Also writes ContactCnt, so with a null holder that element is missing
				   // entirely rather than being 0.
				   WriteContactsAsXml(m_xtw, pelteriaDataHolder.ContactsList);
			   }
			   // Closes actsync. Each entity writer closes its own element in a finally block, so
			   // at this point only the root is still open.
			   m_xtw.WriteEndElement();   
			   // Pushes any text the writer still holds into m_stringBuilder. Reading the builder
			   // before this could miss the end of the document.
			   m_xtw.Flush();

			   hues.UserXmlData = m_stringBuilder.ToString();
		       // Empties the shared buffer so that the next Format call starts from nothing.
		       m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			return hues;
		}

	
		/// <summary>
		/// Converts the user acknowledge data into Xml format, 
		/// so that the data can be send across the MWare server
		/// </summary>
		/// <returns></returns>
		public PELTERIAUserXmlData FormatAcknowledgeDataAsXml(PELTERIADataHolder pelteriaDataHolder,PELTERIAUser pelteriaUser)
		{
			// Builds an AcknowledgeSync document: the declaration, the root, and for each contact
			// a ContactID and a ContactBBID element placed directly under the root with no wrapper
			// per contact. The buffer handling matches FormatUserDataAsXml.
			PELTERIAUserXmlData hues = new PELTERIAUserXmlData();
			try
			{
				m_xtw = CreateXmlTextWriter();
				// Unlike the sync request, there is no header here; the root is the first and only
				// top-level element.
				m_xtw.WriteStartElement("AcknowledgeSync");
				if (pelteriaDataHolder != null)
				{
					WriteAcknowledgeContactsAsXml(m_xtw, pelteriaDataHolder.ContactsList);
				}
				m_xtw.WriteEndElement();   
				m_xtw.Flush();

				hues.UserXmlData = m_stringBuilder.ToString();
				// Same clearing step as in FormatUserDataAsXml, for the same reason.
				m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			return hues;
		}
        
        public PELTERIAUserXmlData FormatConfigDataAsXml(DTOSyncConfig dtoSyncConfig)
        {
            // serialize the config data
            
            StringWriterWithEncoding stWriterWithEncoding = null;
            // Both locals simply point at the instance's shared serializer and string writer; no
            // new objects are created per call.
            XmlSerializer customXmlSerializer = null;

            // Serializes the config DTO straight into the shared string writer without an
            // XmlTextWriter, so the XmlSerializer decides the layout of the output.
            PELTERIAUserXmlData hues = new PELTERIAUserXmlData();
            try
            {
                customXmlSerializer = m_customXmlSerializer;
                stWriterWithEncoding = m_stringWriterWithEncoding;
                // Cleared before serializing, unlike the other Format methods, so any text left in
                // the buffer earlier does not end up in front of the config document.
                m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);
                // Uses the override set from CreateCustomXmlSerializer, so SyncDropDown on the two
                // field-info types, Name on DropDown and ID on DomainObject are left out of the
                // XML.
                customXmlSerializer.Serialize(stWriterWithEncoding, dtoSyncConfig);
            }
            catch (System.Exception ex)
            {
                // Logged as fatal, then passed on to the caller.
                log.Fatal(ex.Message, ex);
                throw ex;
            }

            // Only reached when serialization succeeded, because the catch block rethrows.
            hues.UserXmlData = m_stringBuilder.ToString();
            m_stringBuilder.Remove(0, m_stringBuilder.ToString().Length);

            return hues;
        }
        
        private XmlSerializer CreateCustomXmlSerializer()
        {
            // One XmlAttributes object with XmlIgnore set is shared by all four overrides. Each
            // Add call names a declaring type and the member the serializer should skip on that
            // type.
            XmlAttributeOverrides boolXmlAttributes = new XmlAttributeOverrides();
            XmlAttributes ignoreXmlAttribute = new XmlAttributes();
            XmlSerializer xs = null;

            ignoreXmlAttribute.XmlIgnore = true;
            boolXmlAttributes.Add(typeof(PELTERIAFieldInfo), "SyncDropDown", ignoreXmlAttribute);
            boolXmlAttributes.Add(typeof(PELTERIAOpportunityFieldInfo), "SyncDropDown", ignoreXmlAttribute);
            boolXmlAttributes.Add(typeof(DropDown), "Name", ignoreXmlAttribute);
            boolXmlAttributes.Add(typeof(DomainObject), "ID", ignoreXmlAttribute);
            // The overrides apply only to this serializer instance. Other serializers of the same
            // types still write these members.
            xs = new XmlSerializer(typeof(DTOSyncConfig), boolXmlAttributes);
            return xs;
        }
        
        /* ************************************************************************************
            *           XML Serialization & Deserialization Subroutines
            * ***********************************************************************************/


        /// <summary>
        /// Writes the Xml Header
        /// </summary>
        /// <param name="xtw"></param>
        private void WriteHeader(XmlTextWriter xtw,string pluginMode, string pluginVersion, string flush,string actVersion,string desktopOS)
        {
            // Opens the root and does not close it; the caller must write the matching end element
            // after the rest of the document.
            xtw.WriteStartElement("actsync");
            xtw.WriteElementString("TimeZone", XMLHEADER_TimeZone);
            // The DatabaseName element carries the actVersion argument, and PluginName carries
            // pluginMode. The element names differ from the parameter names, so keep each pair
            // together when changing either side.
            xtw.WriteElementString("DatabaseName", actVersion);
            xtw.WriteElementString("PluginName", pluginMode);
            xtw.WriteElementString("PlugInVersion", pluginVersion);
            xtw.WriteElementString("DesktopOS", desktopOS);
            xtw.WriteElementString("DeviceType", XMLHEADER_DeviceType);
            // After the two constant-valued elements comes Flush, whose text is the caller's flush
            // string written unchanged.
            xtw.WriteElementString("Language", XMLHEADER_Language);
            xtw.WriteElementString("Flush", flush);

            // Always written as "false" in requests. ReadContactPackages reads an element with the
            // same name from the reply.
            xtw.WriteElementString("IsSetForSendAllData", "false");
        }

        /// <summary>
        /// Writes the Xml Header for number of remaing records in the device
        /// </summary>
        /// <param name="xtw"></param>
        private void WriteSyncRemainingDataInfo(XmlTextWriter xtw, PELTERIADataHolder pelteriaDataHolder)
        {
            // With a null holder nothing is written, not even an empty SyncRemaining element.
            if(pelteriaDataHolder != null)
            {
                // Five counts from the holder, each written as its decimal ToString text; for
                // example 12 remaining contacts gives <Contacts>12</Contacts>.
                xtw.WriteStartElement("SyncRemaining");
                xtw.WriteElementString("Contacts", pelteriaDataHolder.GetRemainingContactsCount().ToString());
                xtw.WriteElementString("Activities", pelteriaDataHolder.GetRemainingActivitiesCount().ToString());
                xtw.WriteElementString("Notes", pelteriaDataHolder.GetRemainingNHCount().ToString());
                xtw.WriteElementString("Opportunities", pelteriaDataHolder.GetRemainingOpportunitiesCount().ToString());
                xtw.WriteElementString("SecondaryContacts", pelteriaDataHolder.GetRemainingSecondaryContactsCount().ToString());
                xtw.WriteEndElement();
            }
        }


        /// <summary>
        /// Writes the attributes for entities
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="properties"></param>
        /// <param name="updateType"></param>
        private void WriteAttributes(XmlTextWriter xtw, Hashtable properties,string updateType)
        {

            // Writes an entity's identity fields as attributes of the element the caller has just
            // opened. In most cases it also removes what it writes from the table, so the caller's
            // field loop does not repeat them. The ID attribute carries the one-letter update type
            // in front, which readAttributesFromNode splits off again on the way back. Four cases
            // follow: delete, update with a usable BBID, new with a usable BBID, and everything
            // else.
            Object propertyValue;

            // Delete writes only the prefixed ID, so ID "42" gives ID="D42". The table is left
            // unchanged, and the callers return right after this for D. With no ID in the table,
            // the concatenation yields just "D".
            if(updateType == "D")
            {
                propertyValue = updateType + properties["ID"];
                xtw.WriteAttributeString("ID", (string)propertyValue);
                return;
            } 
            // Update with a usable BBID, meaning present, not empty and not "-1": both ids are
            // written and nothing else. ID "42" with BBID "7" gives ID="U42" and BBID="N7", so the
            // BBID prefix is "N", not the update type. An update without such a BBID falls through
            // to the general loop at the end.
            if(updateType == "U") 
            {
                string bbid = (string)properties["BBID"];
                if(bbid != null && !bbid.Equals("") && !bbid.Equals("-1"))
                {
                    propertyValue = updateType + properties["ID"];
                    xtw.WriteAttributeString("ID", (string) propertyValue);
                    propertyValue = "N" + properties["BBID"];
                    xtw.WriteAttributeString("BBID", (string) propertyValue);
                    return;
                }
            }
            // New item that already has a usable BBID: only the prefixed ID and the keys listed in
            // FieldMap.XMLSchema_AttributesForNewItemsAddedOnHH become attributes, and BBID is not
            // written at all.
            if( updateType == "N" && 
                properties["BBID"] !=null && 
                ! ((string)properties["BBID"]).Equals("") && !((string)properties["BBID"]).Equals("-1")
                )
            {
                // Add an N prefix for all the new updates that needs to be added in MWare

                propertyValue = updateType + properties["ID"];
                // ID "42" with BBID "7" gives ID="N42".
                xtw.WriteAttributeString("ID", (string) propertyValue);

                // ID and BBID leave the table here, so the loop below never sees them and the
                // caller does not write them as child elements.
                properties.Remove("ID");
                properties.Remove("BBID");
                
                string key;
                string temp;
                // Each listed key present in the table becomes an attribute and is removed. Date
                // keys are converted first, and keys that are not listed stay in the table for the
                // caller.
                for (int i = 0; i < FieldMap.XMLSchema_AttributesForNewItemsAddedOnHH.Length; i++)			
                {
                    key = FieldMap.XMLSchema_AttributesForNewItemsAddedOnHH[i];
                    // A key missing from the table gives null here and is skipped, so listed keys
                    // are optional.
                    propertyValue = properties[key];
                    if (propertyValue != null)
                    {
                        // This is the same substring test on dateTimeFields described at that
                        // field.
                        if(dateTimeFields.IndexOf(key) != -1)
                        {
							temp = GlobalUtils.ConvertToMWareDateFormat((string)propertyValue);
							xtw.WriteAttributeString(key, temp);
                        }
                        else
                        {
                            if (key == "ID") 
                            {
                                propertyValue = updateType + propertyValue;
                            }
                            xtw.WriteAttributeString(key, (string) propertyValue);
                        }
                        // Removing keys inside this loop is allowed because the loop walks the
                        // FieldMap array, not the Hashtable being changed.
                        properties.Remove(key);
                    }
                }

                return;
            }

            string value2;
            string temp2;
            // General case, used for U and N without a usable BBID and for every other update type
            // except D. Each key of FieldMap.XMLSchema_Attributes that is present is written and
            // removed. For example, type "N" with ID "42" and no BBID gives ID="N42", provided
            // "ID" is in that list.
            for (int i = 0; i < FieldMap.XMLSchema_Attributes.Length; i++)			
            {
                value2 = FieldMap.XMLSchema_Attributes[i];
                propertyValue = properties[value2];
                if (propertyValue != null)
                {
                    if(dateTimeFields.IndexOf(value2) != -1)
                    {
                        temp2 = GlobalUtils.ConvertToMWareDateFormat((string)propertyValue);
                        xtw.WriteAttributeString(value2, temp2);
                    }
                    else
                    {
                        // Only ID gets the update-type prefix; every other attribute is written as
                        // stored.
                        if (value2 == "ID") 
                        {
                            propertyValue = updateType + propertyValue;
                        }
                        xtw.WriteAttributeString(value2, (string) propertyValue);
                    }
                    properties.Remove(value2);
                }
            }
        }

        /// <summary>
        /// Writes each contact object as an Xml node
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="contact"></param>
        private void WriteContactAsXml(XmlTextWriter xtw, PELTERIAContact contact)
        {
            // An "I" contact writes nothing, not even an empty ContactInfo element.
            if(contact.UpdateType == "I")
            {
                // insert is not supported
                return;
            }

            string displayValue = "";

            try
            {
                Hashtable tempPropsFromContact;
                // Works on a clone because WriteAttributes removes keys; the contact's own
                // Properties table keeps every key.
                tempPropsFromContact = (Hashtable)contact.Properties.Clone();

                // Opened before WriteAttributes so that the attributes land on ContactInfo. The
                // finally block below closes it on every later path, including the early return
                // for D and any caught exception.
                xtw.WriteStartElement("ContactInfo");
                WriteAttributes(xtw, tempPropsFromContact, contact.UpdateType);
                
                // A deleted contact is sent as an empty ContactInfo that carries only its prefixed
                // ID; its child records are not written.
                if(contact.UpdateType == "D")
                {
                    return;
                }

                // For U no fields are sent, only the attributes and the child records below. Every
                // other update type sends each string property left in the clone as a child
                // element named after its key.
                if(contact.UpdateType != "U")
                {
                    // Add all the fields

                    foreach(string key in tempPropsFromContact.Keys)
                    {
                        object propertyValue = tempPropsFromContact[key];
                        // Non-string values such as lists cannot be written as element text, so
                        // they are logged and skipped.
                        if(propertyValue is string) 
                        {
                            string temp = (string)propertyValue;

                            if(dateTimeFields.IndexOf(key) != -1)
                            {
                                displayValue = GlobalUtils.ConvertToMWareDateFormat(temp);
                                // Date fields are converted first; both date and plain values then
                                // pass through NormalizeStringForXML before they are written.
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(displayValue));
                            }
                            else
                            {
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(temp));
                            }
                        }
                        else 
                        {
                            log.Warn(string.Format("Wrong type for key {0}: {1} in element {2}",key,tempPropsFromContact[key],"ContactInfo"));
                        }
                    }
                }

                // Child records go inside ContactInfo after the fields, in this order: notes,
                // activities, opportunities, secondary contacts. Each of these writers does
                // nothing for a null or empty array, and each still runs for U contacts.
                WriteNoteHistoriesAsXml(xtw, contact.NHistoryList);
                WriteActivitiesAsXml(xtw, contact.ActivityList);
                WriteOpportunitiesAsXml(xtw, contact.OpportunityList);
                WriteSecondaryContactsAsXml(xtw, contact.SecondaryContactsList);
            }
            catch (Exception ex) 
            {
                // The exception is logged and swallowed so that one bad contact does not stop the
                // rest of the batch. The document then keeps whatever this contact wrote before
                // the failure.
                log.Warn("Writing the contact as Xml failed: " + ex.Message);
            }
            finally
            {
                // Writes the end tag for ContactInfo on every path, so the element nesting stays
                // balanced.
                xtw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes each contactBBID object as an Xml node
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="contact"></param>
        private void WriteAcknowledgeContactAsXml(XmlTextWriter xtw, PELTERIAContact contact)
        {           

            try
            {

                Hashtable tempPropsFromContact;
                // Reads only the ID and BBID keys of the clone and writes them as ContactID and
                // ContactBBID; all other keys are ignored. No element wraps the pair, and because
                // Hashtable enumeration order is not fixed, either element may come first.
                tempPropsFromContact = (Hashtable)contact.Properties.Clone();
            
                // Add all the fields

                foreach(string key in tempPropsFromContact.Keys)
                {
                    object propertyValue = tempPropsFromContact[key];
                    if(propertyValue is string) 
                    {
                        string temp = (string)propertyValue;
						
                        // Both tests are separate ifs, and a contact that lacks one of the keys
                        // simply writes one element instead of two.
                        if (key.Equals("ID"))
                        {
                            xtw.WriteElementString("ContactID", GlobalUtils.NormalizeStringForXML(temp));
                        }			
						
                        if (key.Equals("BBID"))
                        {
                            xtw.WriteElementString("ContactBBID", GlobalUtils.NormalizeStringForXML(temp));
                        }
                    }
                    else 
                    {
                        // A non-string value is logged under the element name AcknowledgeSync and
                        // skipped, even when its key is neither ID nor BBID.
                        log.Warn(string.Format("Wrong type for key {0}: {1} in element {2}",key,tempPropsFromContact[key],"AcknowledgeSync"));
                    }
                }
            }
            catch (Exception ex) 
            {
                // Swallowed as in WriteContactAsXml; this method opens no element, so there is
                // nothing to close.
                log.Warn("Writing the acknowledge contact as Xml failed: " + ex.Message);
            }

            
        }
		
		/// <summary>
		/// Writes the Xml nodes for contacts available in the array argument
		/// </summary>
		/// <param name="xtw">XmlTextWriter object to which the contacts have to be written as Xml</param>
		/// <param name="contactsList">The contacts that needs to be serialized into Xml</param>
        private void WriteContactsAsXml(XmlTextWriter xtw, PELTERIAContact[] contactsList)
        {            
            // ContactCnt is written even when it is 0. It is the array length, so it also counts
            // entries that are skipped later: three contacts of which one is "I" give ContactCnt 3
            // but only two ContactInfo elements.
            int contactsCount = 0;
            if(contactsList != null) 
            {
                contactsCount = contactsList.Length;
            }
            xtw.WriteElementString("ContactCnt", Convert.ToString(contactsCount));

            if(contactsCount > 0)
            {
                for(int i=0;i<contactsList.Length;i++)
                {
                    WriteContactAsXml(xtw, contactsList[i]);
                }
            }
			
        }

		private void WriteAcknowledgeContactsAsXml(XmlTextWriter xtw, PELTERIAContact[] contactsList)
		{            
			// Unlike WriteContactsAsXml, no count element is written here. A null or empty array
			// leaves the AcknowledgeSync root empty.
			int contactsCount = 0;
			if(contactsList != null) 
			{
				contactsCount = contactsList.Length;
			}

			if(contactsCount > 0)
			{
				for(int i=0;i<contactsList.Length;i++)
				{
					WriteAcknowledgeContactAsXml(xtw, contactsList[i]);
				}
			}
			
		}
        /// <summary>
        /// Writes the activity as an Xml node
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="activity"></param>
        private void WriteActivityAsXml(XmlTextWriter xtw, PELTERIAActivity activity)
        {
            // Same outline as WriteContactAsXml: skip "I", clone, open Activity, write the
            // attributes, stop after D, and write fields only when the type is not U. An activity
            // has no child records, so for U the element carries attributes only.
            if(activity.UpdateType == "I")
            {
                // insert is not supported
                return;
            }

            ArrayList exceptionList;
            string exceptionDate = "";

            ArrayList contactList;
            string contactID = "";

            Hashtable tempPropsFromActivity;
			string displayValue = "";

            try
            {

                tempPropsFromActivity = (Hashtable)activity.Properties.Clone();
                xtw.WriteStartElement("Activity");
                WriteAttributes(xtw, tempPropsFromActivity, activity.UpdateType);

                if(activity.UpdateType == "D")
                {
                    return;
                }

                if(activity.UpdateType != "U")
                {
                    foreach(string key in tempPropsFromActivity.Keys)
                    {

                        // Exceptions holds a list, not a string. Each entry is turned into text
                        // with ToString, converted with ConvertToMWareDateFormat and written as a
                        // Date child. Lists built by getExceptions hold DateTime values, so the
                        // input to the conversion is DateTime.ToString text.
                        if (key == "Exceptions")
                        {
                            try 
                            {
                                exceptionList = (ArrayList) tempPropsFromActivity[key];
                                xtw.WriteStartElement("Exceptions");

                                for(int i=0;i<exceptionList.Count;i++)
                                {
                                    exceptionDate = GlobalUtils.ConvertToMWareDateFormat(exceptionList[i].ToString());
                                    xtw.WriteElementString("Date", GlobalUtils.NormalizeStringForXML(exceptionDate)); 
                                }
                            }
                            catch (Exception ex) 
                            {               
                                log.Warn("Writing the exceptions as Xml failed" + ex.Message);
                            }
                            finally
                            {
                                // Closes Exceptions; the outer finally still closes Activity
                                // afterwards.
                                xtw.WriteEndElement();
                            }

                            // continue skips the string handling below, which would otherwise log
                            // the list as a value of the wrong type.
                            continue;
                        }

                        // ContactList holds contact ids. Each one is written as an ID child of a
                        // ContactList element, using ToString and without NormalizeStringForXML.
                        if (key == "ContactList")
                        {
                            try
                            {
                                contactList = (ArrayList) tempPropsFromActivity[key];
                                xtw.WriteStartElement("ContactList");

                                for(int i=0;i<contactList.Count;i++)
                                {
                                    contactID = contactList[i].ToString();
                                    xtw.WriteElementString("ID", contactID); 
                                }
                            }
                            catch (Exception ex) 
                            {               
                                log.Warn("Writing the contact list as Xml failed" + ex.Message);
                            }
                            finally
                            {
                                xtw.WriteEndElement();
                            }

                            continue;
                        }

                        object propertyValue = tempPropsFromActivity[key];
                        if(propertyValue is string)
                        {
                            string temp = (string)propertyValue;
                            
                            // Plain fields follow the same convert-then-normalize rule as in
                            // WriteContactAsXml.
                            if(dateTimeFields.IndexOf(key) != -1)
                            {
                                displayValue = GlobalUtils.ConvertToMWareDateFormat(temp);
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(displayValue));
                                                    
                            }
                            else
                            {
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(temp));

                            }
                        }
                        else 
                        {
                            log.Warn(string.Format("Wrong type for key {0}: {1} in element {2}",key,tempPropsFromActivity[key],"ContactInfo"));
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // Logged and swallowed as in WriteContactAsXml; the finally block below closes
                // Activity.
                log.Warn("Writing the activity as Xml failed" + ex.Message);               
            }
            finally
            {
                xtw.WriteEndElement();
            }

        }

        /// <summary>
        /// Writes the Xml nodes for activities available in the array argument
        /// </summary>
        /// <param name="xtw">XmlTextWriter object to which the activities have to be written as Xml</param>
        /// <param name="activitiesList">The activities that needs to be serialized into Xml</param>
        private void WriteActivitiesAsXml(XmlTextWriter xtw, PELTERIAActivity[] activitiesList)
        {
            // Writes each activity in array order. A null or empty array writes nothing, and no
            // count element is produced.
            int activitiesCount = 0;
            if(activitiesList != null) 
            {
                activitiesCount = activitiesList.Length;
            }

            if(activitiesCount > 0)
            {
                for(int i=0;i<activitiesList.Length;i++)
                {
                    WriteActivityAsXml(xtw, activitiesList[i]);
                }
            }
        }

        /// <summary>
        /// Writes the Xml nodes for opportunities in the containing contact
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="oppList"></param>
        private void WriteOpportunitiesAsXml(XmlTextWriter xtw, PELTERIAOpportunity[] oppList)
        {
            // Writes each opportunity in array order; a null or empty array writes nothing.
            int opportunityCount = 0;
            if(oppList != null) 
            {
                opportunityCount = oppList.Length;
            }

            if(opportunityCount > 0)
            {
                for(int i=0;i<oppList.Length;i++)
                {
                    WriteOpportunityAsXml(xtw, oppList[i]);
                }
            }
        }

        /// <summary>
        /// Write individual opportunity from the contact package
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="opportunity"></param>
        private void WriteOpportunityAsXml(XmlTextWriter xtw, PELTERIAOpportunity opportunity)
        {
            // Products can come from two places. One is an OpportunityProductList key inside
            // Properties that holds an ArrayList; the other is the opportunity's
            // OpportunityProductList array property. Which of them is written depends on the
            // update type and on the flag below.
            if(opportunity.UpdateType == "I")
            {
                // insert is not supported
                return;
            }

            ArrayList contactList;
            string contactID = "";
            string displayValue = "";
            Hashtable tempPropsFromOpp;

            // Set once the list from Properties has been written. After that, the array loop at
            // the end writes nothing, so the same products are not sent twice.
            bool oppProductAdded = false;
            
            try
            {

                tempPropsFromOpp = (Hashtable)opportunity.Properties.Clone();
                xtw.WriteStartElement("Opportunity");
                WriteAttributes(xtw, tempPropsFromOpp, opportunity.UpdateType);

                if(opportunity.UpdateType == "D")
                {
                    return;
                }

                // For an update only the opportunity products are written,
                // the other fields of the opportunity are not sent.

                if(opportunity.UpdateType == "U")
                {
                    // For U, products from the array property are written right after the
                    // attributes, inside the Opportunity element, and no other fields are sent.
                    // The list stored in Properties is not consulted for U.
                    if(opportunity.OpportunityProductList != null && opportunity.OpportunityProductList.Length >0)
                    {
                    
                        PELTERIAOpportunityProduct[] oppProdList = opportunity.OpportunityProductList;
                        for(int i =0;i<oppProdList.Length;i++)
                        {
                            WriteOpportunityProductAsXml(xtw, oppProdList[i]);
                        }
                    }
                }

                if(opportunity.UpdateType != "U")
                {
                    

                    // Non-U path: contact list, product list and plain fields are taken from the
                    // clone in Hashtable order, so products from Properties may appear between
                    // other field elements.
                    foreach(string key in tempPropsFromOpp.Keys)
                    {

                        if (key == "ContactList")
                        {
                            try
                            {
                                contactList = (ArrayList) tempPropsFromOpp[key];
                                xtw.WriteStartElement("ContactList");

                                for(int i=0;i<contactList.Count;i++)
                                {
                                    contactID = contactList[i].ToString();
                                    // Ids are written through ToString without normalization, as
                                    // in the activity contact list.
                                    xtw.WriteElementString("ID", contactID); 
                                }                            
                            }
                            catch (Exception ex) 
                            {
                                log.Warn("Writing the opp contact list as Xml failed" + ex.Message);
                            }
                            finally
                            {
                                xtw.WriteEndElement();
                            }
                        
                            continue;
                        }

                        if (key == "OpportunityProductList")
                        {
                            try
                            {
                                ArrayList opportunityProductList = (ArrayList) tempPropsFromOpp[key];

                                for (int i=0; i < opportunityProductList.Count; i++)
                                {
                                    WriteOpportunityProductAsXml(xtw, (PELTERIAOpportunityProduct)opportunityProductList[i]);
                                }
                                // Set only after every entry of the list has been cast and
                                // written. If a cast fails part-way, the flag stays false and the
                                // array property below is written as well.
                                oppProductAdded = true;
                            }
                            catch (Exception ex)
                            {
                                log.Warn ("Writing the WriteOpportunityProductAsXml as Xml failed" + ex.Message);    
                            }
                            // No finally is needed here: each product writer closes its own
                            // element, and this branch opens none.
                            continue;
                        }



                        object propertyValue = tempPropsFromOpp[key];
                        if(propertyValue is string)
                        {
                            string temp = (string)propertyValue;

                            if(dateTimeFields.IndexOf(key) != -1)
                            {
                                displayValue = GlobalUtils.ConvertToMWareDateFormat(temp);
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(displayValue));
                            }
                            else
                            {
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(temp));
                            }
                        }
                        else 
                        {
                            // Non-string values other than the two known list keys are logged and
                            // skipped.
                            log.Warn(string.Format("Wrong type for opp key {0}: {1} in element {2}",key,tempPropsFromOpp[key],"ContactInfo"));
                        }
                    }

                    // Array products are written after all the fields, and only when the flag is
                    // still false.
                    PELTERIAOpportunityProduct[] oppProdList = opportunity.OpportunityProductList;
                    for(int i =0;i<oppProdList.Length;i++)
                    {
                        if (!oppProductAdded)
                        {
                            WriteOpportunityProductAsXml(xtw, oppProdList[i]);
                        }
                    }                
                }
            }
            catch (Exception ex) 
            {
                log.Warn("Writing the opportunity as Xml failed" + ex.Message);
            }
            finally
            {
                // Closes Opportunity on every path after it was opened, including the early return
                // for D.
                xtw.WriteEndElement();
            }
        }

        private void WriteOpportunityProductsAsXml(XmlTextWriter xtw, PELTERIAOpportunityProduct[] oppProductList)
        {
            // Writes each product in array order; a null or empty array writes nothing.
            int oppProductCount = 0;
            if(oppProductList != null) 
            {
                oppProductCount = oppProductList.Length;
            }

            if(oppProductCount > 0)
            {
                for(int i=0;i<oppProductList.Length;i++)
                {
                    WriteOpportunityProductAsXml(xtw, oppProductList[i]);
                }
            }
        }
        
        /// <summary>
        /// Writes the individual opportunity product
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="oppProduct"></param>
        private void WriteOpportunityProductAsXml(XmlTextWriter xtw, PELTERIAOpportunityProduct oppProduct)
        {

            // Written like the other entities, except that no field goes through date conversion:
            // every string value, MTime included, is written as stored after
            // NormalizeStringForXML.
            if(oppProduct.UpdateType == "I")
            {
                // insert is not supported
                return;
            }

            try
            {

                Hashtable tempPropsFromOppProduct;
                string propertyValue;

                tempPropsFromOppProduct = (Hashtable)oppProduct.Properties.Clone();
                xtw.WriteStartElement("OpportunityProduct");
                // The clone lets WriteAttributes remove keys without touching the product's own
                // Properties.
                WriteAttributes(xtw, tempPropsFromOppProduct, oppProduct.UpdateType);

                if(oppProduct.UpdateType == "D")
                {
                    return;
                }

                if(oppProduct.UpdateType != "U")
                {
                    foreach(string key in tempPropsFromOppProduct.Keys)
                    {
                        object tempPropertyValue = tempPropsFromOppProduct[key];
                        if(tempPropertyValue is string)
                        {
                            propertyValue = (string)tempPropertyValue;
                            xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(propertyValue));
                        }
                        else 
                        {
                            log.Warn(string.Format("Wrong type for opp product key {0}: {1} in element {2}",key,tempPropsFromOppProduct[key],"ContactInfo"));
                        }

                    }
                }
            }
            catch (Exception ex) 
            {
                log.Warn("Writing the opp product as Xml failed:" + ex.Message);
            }
            finally
            {
                xtw.WriteEndElement();
            }
        }

        /// <summary>
        /// Write individual Contact History from the contact package
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="notehistory"></param>
        private void WriteNoteHistoryAsXml(XmlTextWriter xtw, PELTERIANoteHistory noteHistory)
        {
            // Written as a NotesHistory element, the name that ReadContactPackages looks for on
            // the way back. Fields follow the activity pattern, with ContactList as the only
            // list-valued key.
            if(noteHistory.UpdateType == "I")
            {
                // insert is not supported
                return;
            }

            ArrayList contactList;
            string contactID = "";
			string displayValue = "";
            
            Hashtable tempPropsFromNoteHistory;
            
            try
            {
                tempPropsFromNoteHistory = (Hashtable)noteHistory.Properties.Clone();
                xtw.WriteStartElement("NotesHistory");
                WriteAttributes(xtw, tempPropsFromNoteHistory, noteHistory.UpdateType);

                if(noteHistory.UpdateType == "D")
                {
                    return;
                }
                
                if(noteHistory.UpdateType != "U")
                {
                    foreach(string key in tempPropsFromNoteHistory.Keys)
                    {

                        // Same ContactList handling as in WriteActivityAsXml.
                        if (key == "ContactList")
                        {
                            try
                            {
                                contactList = (ArrayList) tempPropsFromNoteHistory[key];
                                xtw.WriteStartElement("ContactList");

                                for(int i=0;i<contactList.Count;i++)
                                {
                                    contactID = contactList[i].ToString();
                                    xtw.WriteElementString("ID", contactID); 
                                }
                            }
                            catch (Exception ex) 
                            {
                                log.Warn("Writing the contact list as Xml failed" + ex.Message);
                            }
                            finally
                            {
                                xtw.WriteEndElement();
                            }
                
                            continue;
                        }

						

                        object propertyValue = tempPropsFromNoteHistory[key];
                        if(propertyValue is string)
                        {
                            string temp = (string)propertyValue;

                            if(dateTimeFields.IndexOf(key) != -1)
                            {
                                displayValue = GlobalUtils.ConvertToMWareDateFormat(temp);
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(displayValue));

                            }
                            else
                            {
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(temp));

                            }
                        }
                        else
                        {
                            log.Warn(string.Format("Wrong type for key {0}: {1} in element {2}",key,tempPropsFromNoteHistory[key],"ContactInfo"));
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                log.Warn("Writing the notehistory as Xml failed:" + ex.Message);
            }
            finally
            {
                xtw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the Xml nodes for note history available in the array argument
        /// </summary>
        /// <param name="xtw">XmlTextWriter object to which the note history records have to be written as Xml</param>
        /// <param name="noteHistoryList">The note history records that needs to be serialized into Xml</param>
        private void WriteNoteHistoriesAsXml(XmlTextWriter xtw, PELTERIANoteHistory[] noteHistoryList)
        {
            // Writes each note in array order; a null or empty array writes nothing.
            int noteHistoryCount = 0;
            if(noteHistoryList != null) 
            {
                noteHistoryCount = noteHistoryList.Length;
            }
            if(noteHistoryCount > 0)
            {
                for(int i=0;i<noteHistoryList.Length;i++)
                {
                    WriteNoteHistoryAsXml(xtw, noteHistoryList[i]);
                }
            }
        }

        /// <summary>
        /// Writes the individual secondary contact from the pelteria package
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="secondaryContact"></param>        
        private void WriteSecondaryContactAsXml(XmlTextWriter xtw, PELTERIASecondaryContact secondaryContact)
        {
            // A plain entity with no list-valued keys; otherwise it follows the same outline as
            // WriteActivityAsXml.
            if(secondaryContact.UpdateType == "I")
            {
                // insert is not supported
                return;
            }
			
            try
            {
                string displayValue;
			    Hashtable tempPropsFromSecContact;
			    tempPropsFromSecContact = (Hashtable)secondaryContact.Properties.Clone();

                xtw.WriteStartElement("SecondaryContact");
                WriteAttributes(xtw, tempPropsFromSecContact, secondaryContact.UpdateType);

                if(secondaryContact.UpdateType == "D")
                {
                    return;
                }

                if(secondaryContact.UpdateType != "U")
                {
                    foreach(string key in tempPropsFromSecContact.Keys)
                    {
                        object propertyValue = tempPropsFromSecContact[key];
                        if(propertyValue is string)
                        {
                            string temp = (string)propertyValue;
                            if(dateTimeFields.IndexOf(key) != -1)
                            {
                                displayValue = GlobalUtils.ConvertToMWareDateFormat(temp);
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(displayValue));
                            }
                            else
                            {
                                xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(temp));
                            }
                        }
                        else
                        {
                            log.Warn(string.Format("Wrong type for key {0}: {1} in element {2}",key,tempPropsFromSecContact[key],"ContactInfo"));
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                log.Warn("Writing the secondaryContact as Xml failed:" + ex.Message);
            }
            finally
            {
                xtw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the Xml nodes for secondary contacts available in the array argument
        /// </summary>
        /// <param name="xtw">XmlTextWriter object to which the secondary contacts have to be written as Xml</param>
        /// <param name="secondaryContactsList">The secondary contacts that needs to be serialized into Xml</param>
        private void WriteSecondaryContactsAsXml(XmlTextWriter xtw, PELTERIASecondaryContact[] secondaryContactsList)
        {
            // Writes each secondary contact in array order; a null or empty array writes nothing.
            int secondaryContactsCount = 0;
            if(secondaryContactsList != null) 
            {
                secondaryContactsCount = secondaryContactsList.Length;
            }

            if(secondaryContactsCount > 0)
            {
                for(int i=0;i<secondaryContactsList.Length;i++)
                {
                    WriteSecondaryContactAsXml(xtw, secondaryContactsList[i]);
                }
            }
        }

        /// <summary>
        /// Writes individual email object in xml format
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="email"></param>
        private void WriteEmailAsXml(XmlTextWriter xtw, PELTERIAEmail email)
        {
            // Unlike the other entity writers, there is no early return for D or U: after the
            // attributes, every string property left in the clone becomes a child element. For D,
            // WriteAttributes removes nothing, so ID is written again as an element holding the
            // unprefixed value.
            if(email.UpdateType == "I")
            {
                // insert is not supported
                return;
            }

            try
            {
                Hashtable tempPropsFromEmail = (Hashtable)email.Properties.Clone();

                string displayValue;

                xtw.WriteStartElement("Email");
                WriteAttributes(xtw, tempPropsFromEmail, email.UpdateType);

                // Date keys are converted and all values are normalized, as in the contact writer.
                foreach(string key in tempPropsFromEmail.Keys)
                {
                    object propertyValue = tempPropsFromEmail[key];
                    if(propertyValue is string)
                    {
                        string temp = (string)propertyValue;
                        if(dateTimeFields.IndexOf(key) != -1)
                        {
                            displayValue = GlobalUtils.ConvertToMWareDateFormat(temp);
                            xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(displayValue));
                        }
                        else
                        {
                            xtw.WriteElementString(key, GlobalUtils.NormalizeStringForXML(temp));
                        }
                    }
                    else
                    {
                        log.Warn(string.Format("Wrong type for key {0}: {1} in element {2}",key,tempPropsFromEmail[key],"ContactInfo"));
                    }
                }
            }
            catch (Exception ex) 
            {
                log.Warn("Writing the email as Xml failed" + ex.Message);
            }
            finally
            {
                xtw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes array of individual email objects in xml format
        /// </summary>
        /// <param name="xtw"></param>
        /// <param name="emailList"></param>
        private void WriteEmailsAsXml(XmlTextWriter xtw, PELTERIAEmail[] emailList)
        {
            // Writes each email in array order; a null or empty array writes nothing.
            int emailCount = 0;

            if(emailList != null) 
            {
                emailCount = emailList.Length;
            }

            if(emailCount > 0)
            {
                for(int i=0;i<emailList.Length;i++)
                {
                    WriteEmailAsXml(xtw, emailList[i]);
                }
            }
        }

        private XmlTextWriter CreateXmlTextWriter()
        {
            // Wraps the shared string writer, so all output collects in m_stringBuilder.
            XmlTextWriter xtw = new XmlTextWriter(m_stringWriterWithEncoding);
            xtw.Formatting=Formatting.Indented;
            xtw.Indentation=4;
            // Indents four spaces per level, and WriteStartDocument writes the XML declaration
            // before any element. This is why the builder has to be empty whenever a new writer is
            // created.
            xtw.WriteStartDocument();  

            return xtw;
        }

        #region Read Contacts

        /// <summary>
        /// Returns the array of contacts from the input xml string
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public PELTERIADataHolder ReadContactPackages(string xml)
        {
            // Parses a reply into a PELTERIADataHolder. Three flags are read first by tag name
            // from anywhere in the document. Each ContactInfo element then becomes a
            // PELTERIAContact with its notes, activities, opportunities and secondary contacts,
            // and the Flush element is checked last.
            ArrayList contacts = null;

            ArrayList activityList = null;
            ArrayList noteList = null;
            ArrayList opportunityList = null;
            ArrayList secondaryContactsList = null;

            // Defaults kept when the reply has no matching element: Basic account type, security
            // not purchased, send-all not forced.
            AccountTypeName accountTypeName = AccountTypeName.Basic;

            bool securityPurchased = false;
            bool isForceSendAllData = false;

            PELTERIAContact contact;
            Hashtable htPropsFromContact = null;
            
            try
            {
                // Replaces the content of the reused m_doc. A malformed string throws
                // XmlException, which is passed on to the caller.
                m_doc.LoadXml(xml);
            }
            catch (System.Xml.XmlException ex) 
            {
                throw ex;
            }

            // GetElementsByTagName searches the whole document, so when a tag appears more than
            // once, the loop keeps the value of the last one.
            XmlNodeList accTypeNameNode = m_doc.GetElementsByTagName("AccountTypeName");
            if(accTypeNameNode != null) 
            {
                for (int i=0;i<accTypeNameNode.Count;i++)
                {
                    accountTypeName = GlobalUtils.GetAccountTypeName(accTypeNameNode[i].InnerText);
                }
            }


            XmlNodeList secPurchNode = m_doc.GetElementsByTagName("SecurityPurchased");
            if(secPurchNode != null) 
            {
                for (int i=0;i<secPurchNode.Count;i++)
                {
                    securityPurchased = GlobalUtils.GetSecurityPurchased(secPurchNode[i].InnerText);
                }
            }

            XmlNodeList setForceSendAllDataNode = m_doc.GetElementsByTagName("IsSetForSendAllData");
            if(setForceSendAllDataNode != null) 
            {
                for (int i=0;i<setForceSendAllDataNode.Count;i++)
                {
                    
                    try 
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any letter case, with
                        // surrounding white space allowed. Any other text, such as "1" or "yes",
                        // throws and is read as false.
                        isForceSendAllData = Convert.ToBoolean(setForceSendAllDataNode[i].InnerText);
                    }
                    catch 
                    {
                        isForceSendAllData = false;
                    }
                }
            }


            contacts = new ArrayList();
            // Every ContactInfo element in the document is read in document order, wherever it
            // sits.
            XmlNodeList contactList = m_doc.GetElementsByTagName("ContactInfo");
            for (int i=0;i<contactList.Count;i++)
            {
                try
                {
                    // A fresh table and fresh lists for each contact, so nothing carries over from
                    // the previous one, even after a caught exception.
                    htPropsFromContact = new Hashtable();
                    activityList = new ArrayList();
                    noteList = new ArrayList();
                    opportunityList = new ArrayList();
                    secondaryContactsList = new ArrayList();
                    

                    XmlNode oneContactNode = contactList[i];
				
				    // Reads ID, BBID, CTime and ETime from the attributes. A node with both ID and
				    // BBID attributes takes "UpdateType" from the ID attribute.
				    readAttributesFromNode(oneContactNode, htPropsFromContact);
                
                    XmlNodeList children = oneContactNode.ChildNodes;
                    for(int j=0; j < children.Count; j++)
                    {
                        XmlNode fieldNode = children[j];
                    
                        string key = null;
                        string val = null;

                        // Only element children are handled; whitespace text between elements is
                        // skipped.
                        if(fieldNode.NodeType == XmlNodeType.Element)
                        {
                            key = fieldNode.Name;
                            // Known record names are parsed into objects; any other element is
                            // taken as a plain field named after the element.
                            if(key.Equals("NotesHistory")) 
                            {
                                PELTERIANoteHistory noteHistory = getNoteHistory(fieldNode);
                                if(noteHistory != null)
                                {
                                    noteList.Add(noteHistory);
                                }
                            }
                            else if(key.Equals("Activity"))
                            {
                                PELTERIAActivity activityInStore = getActivity(fieldNode);
                                if(activityInStore != null)
                                {
                                    activityList.Add(activityInStore);
                                }
                            }
                            else if(key.Equals("Opportunity"))
                            {
                                PELTERIAOpportunity oppInStore = getOpportunity(fieldNode);
                                if(oppInStore != null)
                                {
                                    opportunityList.Add(oppInStore);
                                }
                            }
                            else if(key.Equals("SecondaryContact"))
                            {
                                PELTERIASecondaryContact secContInStore = getSecondaryContact(fieldNode);
                                if(secContInStore!=null)
                                {
                                    secondaryContactsList.Add(secContInStore);
                                }
                            }
                            else
                            {
                                XmlNodeList childrenOfField = fieldNode.ChildNodes;
                                for(int k=0;k<childrenOfField.Count;k++)
                                {
                                    XmlNode fieldValueNode = childrenOfField[k];
                                    // Only Text nodes supply a value: a CDATA section or a nested
                                    // element inside a field is ignored, and an empty field adds
                                    // no key. Hashtable.Add throws ArgumentException when a field
                                    // name repeats, or when it repeats a key already set from the
                                    // attributes such as ID; that exception is not caught below
                                    // and leaves the method.
                                    if(fieldValueNode.NodeType == XmlNodeType.Text)
                                    {
                                        val = fieldValueNode.Value;
                                        if(val != null && val.Length > 0)
                                        {
                                            htPropsFromContact.Add(key,val);
                                        }
                                    }
                                }
                            }
                        }
                    }
                
                }
                catch (InvalidACTDateFormatException ex)
                {
                    // Only a date-format error is caught. The contact is still built below from
                    // the properties and records gathered before the failure.
                    log.Warn("Read Contact Packages failed: " + ex.Message);
                }
                
                // The lists become typed arrays, so a contact with no records of one kind gets an
                // empty array, not null.
                contact = new PELTERIAContact(htPropsFromContact);
                contact.ActivityList = (PELTERIAActivity[])activityList.ToArray(typeof(PELTERIAActivity));
                contact.NHistoryList = (PELTERIANoteHistory[]) noteList.ToArray(typeof(PELTERIANoteHistory));
                contact.OpportunityList = (PELTERIAOpportunity[]) opportunityList.ToArray(typeof(PELTERIAOpportunity));
                contact.SecondaryContactsList = (PELTERIASecondaryContact[]) secondaryContactsList.ToArray(typeof(PELTERIASecondaryContact));

                contacts.Add(contact);                    
                    
            }

            // Flush is taken from the first Flush element in the document; see getFlush.
            bool flush = getFlush(m_doc);

            // The flags read above and the parsed contacts go into the holder, and the numeric
            // arguments are all passed as 0.
            PELTERIADataHolder hdh = new PELTERIADataHolder((PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact)),flush,0,0,0,accountTypeName, securityPurchased,0,0,isForceSendAllData);

            return hdh;

        }

        /// <summary>
        /// Read the 'Attributes' portion for an element and assigns it in the Hashtable
        /// </summary>
        /// <param name="node"></param>
        /// <param name="htProperties"></param>
        private void readAttributesFromNode(XmlNode node, Hashtable htProperties)
        {
            // The first character of the ID attribute is the update type and the rest is the id:
            // ID="U42" stores ID "42" and UpdateType "U". A one-character value such as "U" stores
            // an empty ID, and an empty value makes Substring(1) throw
            // ArgumentOutOfRangeException.
            string attributeValue = getAttribute(node, "ID");

            if(attributeValue != null)
            {
                htProperties.Add("ID", attributeValue.Substring(1));
                htProperties.Add("UpdateType", attributeValue.Substring(0,1));
            }
            
            attributeValue = getAttribute(node, "BBID");
            if(attributeValue != null)
            {
                // BBID is split the same way. Its letter becomes UpdateType only when no ID
                // attribute supplied one, so BBID="N7" on its own gives BBID "7" and UpdateType
                // "N".
                htProperties.Add("BBID", attributeValue.Substring(1));
                if(!htProperties.ContainsKey("UpdateType"))
                {
                    htProperties.Add("UpdateType", attributeValue.Substring(0,1));
                }
            }


            attributeValue = getAttribute(node, "CTime");
            if(attributeValue != null)
            {
                // CTime and ETime are stored as DateTime.ToString text, which follows the current
                // culture, not in the incoming format.
                DateTime modDateTime = GlobalUtils.ConvertFromACTDateFormat(attributeValue);
                htProperties.Add("CTime", modDateTime.ToString());                   
            }


            attributeValue = getAttribute(node, "ETime");
            if(attributeValue != null)
            {
                DateTime enteredDateTime = GlobalUtils.ConvertFromACTDateFormat(attributeValue);
                htProperties.Add("ETime", enteredDateTime.ToString());                  
            }
        }

        /// <summary>
        /// Read Xml node for activity and returns the PELTERIAActivity object
        /// </summary>
        /// <param name="activityNode"></param>
        /// <returns></returns>
        private PELTERIAActivity getActivity(XmlNode activityNode)
        {
            // Besides the common attributes, an activity may carry StartTime, converted like
            // CTime, and DurationMins and Timeless, stored as given. Child elements then fill in
            // the rest: Exceptions and ContactList as lists, everything else through
            // setActivityField.
            Hashtable htPropsFromActivity = new Hashtable();

            string attributeValue = null;

            readAttributesFromNode(activityNode, htPropsFromActivity);
            
            attributeValue = getAttribute(activityNode, "StartTime");
            if(attributeValue != null)
            {
                htPropsFromActivity.Add("StartTime", GlobalUtils.ConvertFromACTDateFormat(attributeValue).ToString());
            }

            attributeValue = getAttribute(activityNode, "DurationMins");
            if(attributeValue != null)
            {
                htPropsFromActivity.Add("DurationMins", attributeValue);
            }

            attributeValue = getAttribute(activityNode, "Timeless");
            if(attributeValue != null)
            {
                htPropsFromActivity.Add("Timeless", attributeValue);
            }
            
            XmlNodeList children = activityNode.ChildNodes;
            for(int j=0; j < children.Count; j++)
            {
                XmlNode fieldNode = children[j];
                string key;
                
                if(fieldNode.NodeType == XmlNodeType.Element)
                {
                    key = fieldNode.Name;
                    if(key.Equals("Exceptions"))
                    {
                        // Exceptions stays a list of DateTime values, which WriteActivityAsXml
                        // turns back into text when writing.
                        ArrayList exceptions = getExceptions(fieldNode);
                        htPropsFromActivity.Add(key, exceptions);
                        continue;
                    }

                    if(key.Equals("ContactList"))
                    {
                        ArrayList contactList = getContactList(fieldNode);
                        // Stored as an ArrayList of id strings, the shape the entity writers
                        // expect under the ContactList key.
                        htPropsFromActivity.Add(key, contactList);
                        continue;
                    }

                    XmlNodeList childrenOfField = fieldNode.ChildNodes;
                    for(int k=0; k<childrenOfField.Count;k++)                                
                    {
                        string val;
                        XmlNode fieldValueNode = childrenOfField[k];
                        if(fieldValueNode.NodeType == XmlNodeType.Text)
                        {
                            val = fieldValueNode.Value;
                            if(val != null && val.Length > 0)
                            {
                                setActivityField(htPropsFromActivity,key, val);
                            }
                        }
                    }
                }
            }

            PELTERIAActivity activity = new PELTERIAActivity(htPropsFromActivity);
            return activity;
        }

        /// <summary>
        /// Reads the Xml node for note History and returns the PELTERIANoteHistory object
        /// </summary>
        /// <param name="noteNode"></param>
        /// <returns></returns>
        private PELTERIANoteHistory getNoteHistory(XmlNode noteNode)
        {
            // A note reads StartTime, converted, and DurationMins, as given, from its attributes.
            // ContactList is its only list-valued child; other fields go through setNoteField.
            Hashtable htPropsFromNote = new Hashtable();
            readAttributesFromNode(noteNode, htPropsFromNote);
            
            string attributeValue = null;
            attributeValue = getAttribute(noteNode, "StartTime");
            if(attributeValue != null)
            {
                htPropsFromNote.Add("StartTime", GlobalUtils.ConvertFromACTDateFormat(attributeValue).ToString());
            }
            attributeValue = getAttribute(noteNode, "DurationMins");
            if(attributeValue != null)
            {
                htPropsFromNote.Add("DurationMins", attributeValue);
            }

            XmlNodeList children = noteNode.ChildNodes;
            for(int j=0; j < children.Count; j++)
            {
                XmlNode fieldNode = children[j];
                string key;
                
                if(fieldNode.NodeType == XmlNodeType.Element)
                {
                    key = fieldNode.Name;

                    if(key.Equals("ContactList"))
                    {
                        ArrayList contactList = getContactList(fieldNode);
                        htPropsFromNote.Add(key, contactList);
                        continue;
                    }

                    XmlNodeList childrenOfField = fieldNode.ChildNodes;
                    for(int k=0; k<childrenOfField.Count;k++)                                
                    {
                        string val;
                        XmlNode fieldValueNode = childrenOfField[k];
                        if(fieldValueNode.NodeType == XmlNodeType.Text)
                        {
                            val = fieldValueNode.Value;
                            if(val != null && val.Length > 0)
                            {
                                setNoteField(htPropsFromNote,key, val);
                            }
                        }
                    }
                }
            }

            PELTERIANoteHistory noteHistory = new PELTERIANoteHistory(htPropsFromNote);
            return noteHistory;
        }


        /// <summary>
        /// Reads the Xml node for opportunity and returns the PELTERIAOpportunity object
        /// </summary>
        /// <param name="oppNode"></param>
        /// <returns></returns>
        private PELTERIAOpportunity getOpportunity(XmlNode oppNode)
        {
            // OpportunityProduct children go into the typed OpportunityProductList array, not into
            // the properties table. An opportunity read here therefore uses the array path when it
            // is written back.
            Hashtable htPropsFromOpp = new Hashtable();
            ArrayList opportunityProductList = new ArrayList();

            readAttributesFromNode(oppNode, htPropsFromOpp);
            
            XmlNodeList children = oppNode.ChildNodes;
            for(int j=0; j < children.Count; j++)
            {
                XmlNode fieldNode = children[j];
                string key;
                
                if(fieldNode.NodeType == XmlNodeType.Element)
                {
                    key = fieldNode.Name;

                    if(key.Equals("OpportunityProduct"))
                    {
                        PELTERIAOpportunityProduct oppProduct = getOpportunityProduct(fieldNode);
                        // Products are added without a null check; getOpportunityProduct always
                        // returns a new object.
                        opportunityProductList.Add(oppProduct);
                        continue;
                    }

                    if(key.Equals("ContactList"))
                    {
                        ArrayList contactList = getContactList(fieldNode);
                        htPropsFromOpp.Add(key, contactList);
                        continue;
                    }

                    XmlNodeList childrenOfField = fieldNode.ChildNodes;
                    for(int k=0; k<childrenOfField.Count;k++)                                
                    {
                        string val;
                        XmlNode fieldValueNode = childrenOfField[k];
                        if(fieldValueNode.NodeType == XmlNodeType.Text)
                        {
                            val = fieldValueNode.Value;
                            if(val != null && val.Length > 0)
                            {
                                setOpportunityField(htPropsFromOpp, key, val);
                            }
                        }
                    }
                }
            }
            PELTERIAOpportunity opportunity = new PELTERIAOpportunity(htPropsFromOpp);
            opportunity.OpportunityProductList = (PELTERIAOpportunityProduct[])opportunityProductList.ToArray(typeof(PELTERIAOpportunityProduct));
            return opportunity;
        }

        /// <summary>
        /// Reads the Xml node for opportunity product and returns the PELTERIAOpportunityProduct object
        /// </summary>
        /// <param name="oppProductNode"></param>
        /// <returns></returns>
        private PELTERIAOpportunityProduct getOpportunityProduct(XmlNode oppProductNode)
        {
            // Reads the common attributes plus plain text fields; only MTime is converted, by
            // setOpportunityProductField.
            Hashtable htPropsFromOppProd = new Hashtable();

            readAttributesFromNode(oppProductNode, htPropsFromOppProd);
            
            XmlNodeList children = oppProductNode.ChildNodes;
            for(int j=0; j < children.Count; j++)
            {
                XmlNode fieldNode = children[j];
                string key;
                
                if(fieldNode.NodeType == XmlNodeType.Element)
                {
                    key = fieldNode.Name;

                    XmlNodeList childrenOfField = fieldNode.ChildNodes;
                    for(int k=0; k<childrenOfField.Count;k++)                                
                    {
                        string val;
                        XmlNode fieldValueNode = childrenOfField[k];
                        if(fieldValueNode.NodeType == XmlNodeType.Text)
                        {
                            val = fieldValueNode.Value;
                            if(val != null && val.Length > 0)
                            {
                                setOpportunityProductField(htPropsFromOppProd, key, val);
                            }
                        }
                    }
                }
            }

            PELTERIAOpportunityProduct opportunityProduct = new PELTERIAOpportunityProduct(htPropsFromOppProd);
            return opportunityProduct;
        }

        /// <summary>
        /// Reads the Xml node for secondary contact and returns the PELTERIASecondaryContact object
        /// </summary>
        /// <param name="secondaryContactNode"></param>
        /// <returns></returns>
        private PELTERIASecondaryContact getSecondaryContact(XmlNode secondaryContactNode)
        {
            // Reads the common attributes plus plain text fields; only MTime is converted, by
            // setSecondaryContactField.
            Hashtable htPropsFromSecondaryContact = new Hashtable();

            readAttributesFromNode(secondaryContactNode, htPropsFromSecondaryContact);
            
            XmlNodeList children = secondaryContactNode.ChildNodes;
            for(int j=0; j < children.Count; j++)
            {
                XmlNode fieldNode = children[j];
                string key;
                
                if(fieldNode.NodeType == XmlNodeType.Element)
                {
                    key = fieldNode.Name;

                    XmlNodeList childrenOfField = fieldNode.ChildNodes;
                    for(int k=0; k<childrenOfField.Count;k++)                                
                    {
                        string val;
                        XmlNode fieldValueNode = childrenOfField[k];
                        if(fieldValueNode.NodeType == XmlNodeType.Text)
                        {
                            val = fieldValueNode.Value;
                            if(val != null && val.Length > 0)
                            {
                                setSecondaryContactField(htPropsFromSecondaryContact, key, val);
                            }
                        }
                    }
                }
            }

            PELTERIASecondaryContact secondaryContact = new PELTERIASecondaryContact(htPropsFromSecondaryContact);

            return secondaryContact;
        }

        /// <summary>
        /// Gets the list of exception dates from the activity node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private ArrayList getExceptions(XmlNode node)
        {
            // The text of each child is converted to a DateTime. The child element names are not
            // checked, so any element under Exceptions counts as a date; empty children are
            // skipped.
            ArrayList exceptionList = new ArrayList();
            
            XmlNodeList children = node.ChildNodes;
            for(int j=0; j < children.Count; j++)
            {
                XmlNode exceptionNode = children[j];
                XmlNodeList children2 = exceptionNode.ChildNodes;
                for(int k=0; k< children2.Count;k++)
                {
                    XmlNode exceptionValueNode = children2[k];
                    if(exceptionValueNode.NodeType == XmlNodeType.Text)
                    {
                        string val  = exceptionValueNode.Value;
                        if(val != null && val.Length > 0)
                        {
                            exceptionList.Add(GlobalUtils.ConvertFromACTDateFormat(val));
                        }
                    }
                }
            }
            return exceptionList;
        }

        /// <summary>
        /// Gets the list of Contact IDs from the activity node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private ArrayList getContactList(XmlNode node)
        {
            // Same walk as getExceptions, but each id is kept as the raw string with no
            // conversion.
            ArrayList contactList = new ArrayList();
            
            XmlNodeList children = node.ChildNodes;
            for(int j=0; j < children.Count; j++)
            {
                XmlNode contactNode = children[j];
                XmlNodeList children2 = contactNode.ChildNodes;
                for(int k=0; k< children2.Count;k++)
                {
                    XmlNode contactValueNode = children2[k];
                    if(contactValueNode.NodeType == XmlNodeType.Text)
                    {
                        string val  = contactValueNode.Value;
                        if(val != null && val.Length > 0)
                        {
                            contactList.Add(val);
                        }
                    }
                }
            }
            return contactList;
        }

        /// <summary>
        /// Sets the field value for the Activity
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void setActivityField(Hashtable ht, string key, string value)
        {
            // EndTime, ExceptDate and MTime are parsed by ConvertFromACTDateFormat and stored as
            // DateTime.ToString text; other keys are stored as given. Add throws ArgumentException
            // when the key is already in the table.
            if(key.Equals("EndTime") || 
                key.Equals("ExceptDate") || 
                key.Equals("MTime") )
            {
                ht.Add(key,GlobalUtils.ConvertFromACTDateFormat(value).ToString());
                return;
            }

            ht.Add(key, value);
        }

        /// <summary>
        /// Sets the field value for the Note
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void setNoteField(Hashtable ht, string key, string value)
        {
            // MTime and DisplayDate are converted the same way; the == test and Equals behave the
            // same for strings.
            if(key == "MTime" ||key.Equals("DisplayDate"))
            {
                ht.Add(key,GlobalUtils.ConvertFromACTDateFormat(value).ToString());
                return;
            }

            ht.Add(key, value);
        }
		
        /// <summary>
        /// Sets the field value for an opportunity
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void setOpportunityField(Hashtable ht, string key, string value)
        {
            // MTime, OpenDate, EstimatedCloseDate and ActualCloseDate are converted. All four are
            // also listed in dateTimeFields, so they are converted into the outgoing format again
            // when written back.
            if(key == "MTime"  || key.Equals("OpenDate")
				  || key.Equals("EstimatedCloseDate")
				  || key.Equals("ActualCloseDate"))
            {	
                ht.Add(key,GlobalUtils.ConvertFromACTDateFormat(value).ToString());
                return;
            }

            ht.Add(key, value);
        }

        /// <summary>
        /// Sets the field value for an opportunity product
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void setOpportunityProductField(Hashtable ht, string key, string value)
        {
            // Only MTime is converted for opportunity products; everything else is stored as
            // given.
            if(key == "MTime")
            {
                ht.Add(key,GlobalUtils.ConvertFromACTDateFormat(value).ToString());
                return;
            }

            ht.Add(key, value);
        }

        /// <summary>
        /// Sets the field value for a secondary contact
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void setSecondaryContactField(Hashtable ht, string key, string value)
        {
            // Only MTime is converted for secondary contacts; everything else is stored as given.
            if(key == "MTime")
            {
                ht.Add(key,GlobalUtils.ConvertFromACTDateFormat(value).ToString());
                return;
            }

            ht.Add(key, value);
        }

        /// <summary>
        /// Gets the attribute value for the node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string getAttribute(XmlNode node, string key)
        {
            // Returns the value of the first attribute whose name equals key exactly, letter case
            // included, or null when the node has no attributes or none match. Callers treat null
            // as absent, so an attribute that is present but empty comes back as an empty string.
            if(node.Attributes == null || node.Attributes.Count == 0)
            {
                return null;
            }

            for(int i=0;i<node.Attributes.Count;i++)
            {
                if(node.Attributes[i].NodeType == XmlNodeType.Attribute)
                {
                    string name = node.Attributes[i].Name;
                    if(name.Equals(key))
                    {
                        return node.Attributes[i].Value;
                    }
                    
                }
            }
            return null;
        }

        /// <summary>
        /// Whether Flush = true are specifies
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool getFlush(XmlDocument doc)
        {
            // Gets the flush value. If there is a value true, the flush Halt Flag in Sync Status Data Holder will 
            // be marked as true.

            XmlNode tempFlushNode = doc.GetElementsByTagName("Flush")[0];
            // The XmlNodeList indexer gives null when no Flush element exists, and the result is
            // then false. Any text child equal to "true" after ToLower returns true, so "TRUE"
            // counts but " true" with spaces does not.
            if(tempFlushNode != null)
            {
                XmlNodeList children = tempFlushNode.ChildNodes;
                for(int k=0; k<children.Count;k++)
                {
                    XmlNode fieldValueNode = children[k];
                    if(fieldValueNode.NodeType == XmlNodeType.Text)
                    {
                        string val = fieldValueNode.Value;
                        if(val.ToLower().Equals("true")) 
                        {
                            return true;
                        }
                    }
                }
            }
            return false;

        }
        #endregion
    }
}
