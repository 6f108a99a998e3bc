using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Xunit;

namespace PELTERIA.Tests
{
	/// <summary>
	/// The 009 DomainModel jobs other parts rest on: entities built from the handheld's or the
	/// database's hashtables, the field-map counts and config size, and the user data that
	/// settings.pelteria keeps.
	/// </summary>
	public class DomainModelTests
	{
		[Fact]
		public void ContactFromHashtableTakesOutUpdateType()
		{
			Hashtable ht = new Hashtable();
			ht["ID"] = "c-1";
			ht["FirstName"] = "Ann";
			ht["UpdateType"] = PELTERIAEntity.UPDATETYPE_Modified;

			PELTERIAContact contact = new PELTERIAContact(ht);

			Assert.Equal("M", contact.UpdateType);
			Assert.False(contact.Properties.ContainsKey("UpdateType"));
			Assert.Equal("c-1", contact.ID);
			Assert.Equal(-1, contact.BBID);
			Assert.Equal(DBConstants.PLACEHOLDER_DATETIME, contact.ETime);
			// Only the values count: "c-1" + "Ann".
			Assert.Equal(6, contact.getSize());
		}

		[Fact]
		public void NoteRtfIsConvertedAndCutAtTheFieldLength()
		{
			string longText = new string('x', 2500);
			Hashtable ht = new Hashtable();
			ht["ID"] = "n-1";
			ht["Type"] = "Note";
			ht["Details"] = @"{\rtf1\ansi{\fonttbl\f0\fswiss Helvetica;}\f0\pard " + longText + @"\par}";
			ht["Regarding"] = longText;

			PELTERIANoteHistory note = new PELTERIANoteHistory(ht);

			string msg = ResourceMgr.getResourceString("msg.note.truncated");
			Assert.Equal(new string('x', 1985) + msg + "(RO)", note.getString("Details"));
			Assert.Equal(new string('x', 2000 - msg.Length) + msg, note.getString("Regarding"));
			Assert.True(note.IsNote);
		}

		[Fact]
		public void FieldMapUtilCountsMappedFieldsAndChecksTheConfigSize()
		{
			PELTERIAFieldInfo mapped = new PELTERIAFieldInfo("FIRSTNAME", "FirstName", "", true, FieldSecurityAccess.FullAccess, true, false);
			PELTERIAFieldInfo unmapped = new PELTERIAFieldInfo(ResourceUtils.getDoNotMapString(), "Title", "", false, FieldSecurityAccess.FullAccess, true, false);
			PELTERIAFieldInfo empty = new PELTERIAFieldInfo("", "Fax", "", false, FieldSecurityAccess.FullAccess, true, false);
			mapped.DropDown = new DropDown();
			mapped.DropDown.ListItems = new DropDownItem[] { new DropDownItem("Ann", "N"), new DropDownItem("Bob", "N") };
			PELTERIAFieldInfo[] fields = new PELTERIAFieldInfo[] { mapped, unmapped, empty };

			Assert.Equal(1, FieldMapUtil.CountMappedFields(fields));
			Assert.Equal(-1, FieldMapUtil.CountMappedFields(null));
			Assert.Equal(1, FieldMapUtil.CountFieldsWithDropDownItems(fields));

			int size = 0, items = 0;
			Assert.True(FieldMapUtil.CheckDropDownListsSize(ref size, ref items, fields));
			Assert.Equal(2, items);
			// item names + fixed allowance + 2 empty items of 45 characters * 1.5
			Assert.Equal(6 + 8000 + 135, size);

			// A drop-down larger than the configured maximum makes the config invalid.
			string big = new string('y', ConfigDataValues.MaxConfigDataSize);
			mapped.DropDown.ListItems = new DropDownItem[] { new DropDownItem(big, "N") };
			size = 0; items = 0;
			Assert.False(FieldMapUtil.CheckDropDownListsSize(ref size, ref items, fields));
		}
	}
}
