// Writes the .resources the console's designer code and WinUIUtils read: blank placeholder images and
// icons of the right size, and the layout of the forms whose designer code uses ApplyResources.
// Run at build time by the WinUI project (mcs + mono): MakeResources.exe <output dir>
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

class MakeResources
{
	static string outDir;

	static void Main(string[] args)
	{
		outDir = args[0];
		Directory.CreateDirectory(outDir);

		Hashtable main = new Hashtable();
		main["ilToolbar.ImageStream"] = ImageStream(7, 16);
		foreach (string suffix in new string[] { "", "1", "2", "3", "4", "5", "6" })
			foreach (string name in new string[] { "ChevronDown", "ChevronDownHighlight", "ChevronUp", "ChevronUpHighlight" })
				main["resource." + name + suffix] = Blank(19, 19);
		Write("Norreren.PELTERIA.WinUI.Forms.MainForm", main);

		Write("Norreren.PELTERIA.WinUI.BaseForms.BaseDialogForm", One("$this.Icon", Ico(16)));
		Write("Norreren.PELTERIA.WinUI.Forms.ProfileEditorForm", One("$this.Icon", Ico(16)));
		Write("Norreren.PELTERIA.WinUI.Forms.OpportunityFieldMappingForm", One("$this.Icon", Ico(16)));
		Write("Norreren.PELTERIA.WinUI.AboutForm", One("pbLogo.Image", Blank(120, 60)));
		Write("Norreren.PELTERIA.WinUI.Forms.DatabaseWizardForm", One("pnlWelcome.BackgroundImage", Blank(164, 314)));
		Write("Norreren.PELTERIA.WinUI.Forms.MultipleUsersWizardForm", One("pnlWelcome.BackgroundImage", Blank(164, 314)));

		// images and icons looked up by WinUIUtils
		Hashtable winui = new Hashtable();
		foreach (string name in new string[] { "icon.sync.status.off", "icon.sync.status.on", "icon.sync.status.inprogress",
			"icon.sync.status.user.notactive", "icon.sync.status.login.invalid", "icon.sync.status.secure.off", "icon.sync.status.secure.on" })
			winui[name] = Ico(16);
		for (int i = 1; i <= 12; i++)
			winui["frame" + i] = Blank(16, 16);
		Write("Norreren.PELTERIA.WinUI.WinUIImages", winui);

		// the console's strings: one "key=value" a line
		Hashtable strings = new Hashtable();
		foreach (string line in File.ReadAllLines(args[1]))
		{
			int eq = line.IndexOf('=');
			if (eq > 0 && !line.StartsWith("#"))
				strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
		Write("Norreren.PELTERIA.WinUI.WinUIStrings", strings);

		// startup login: logo panel on top, password, progress and database lines below
		Hashtable login = new Hashtable();
		Layout(login, "$this", 0, 0, 0, 0, "Handheld Contact");
		login["$this.ClientSize"] = new Size(368, 250);
		login["$this.StartPosition"] = FormStartPosition.CenterScreen;
		Layout(login, "pnlButtons", 0, 210, 368, 40, null);
		login["pnlButtons.Dock"] = DockStyle.Bottom;
		Layout(login, "btnOKNext", 192, 8, 75, 23, "&OK");
		Layout(login, "btnCancel", 272, 8, 75, 23, "&Cancel");
		Layout(login, "pnlLogo", 0, 0, 368, 90, null);
		login["pnlLogo.Dock"] = DockStyle.Top;
		Layout(login, "pbLogo", 8, 8, 120, 60, null);
		login["pbLogo.Image"] = Blank(120, 60);
		Layout(login, "cbRememberPassword", 200, 66, 160, 20, "&Remember password");
		Layout(login, "lblPassword", 16, 108, 80, 20, "&Password:");
		Layout(login, "txtPassword", 104, 106, 240, 20, null);
		login["txtPassword.PasswordChar"] = '*';
		Layout(login, "progressBar", 16, 136, 328, 16, null);
		login["progressBar.Visible"] = false;
		Layout(login, "lblDbInfo", 16, 160, 328, 20, "");
		Layout(login, "lblDbName", 16, 182, 328, 20, "");
		Write("Norreren.PELTERIA.WinUI.Forms.MUPLoginForm", login);

		// find user: query line, search button, result list
		Hashtable find = new Hashtable();
		Layout(find, "$this", 0, 0, 0, 0, "Find User");
		find["$this.ClientSize"] = new Size(448, 306);
		Layout(find, "pnlButtons", 0, 266, 448, 40, null);
		find["pnlButtons.Dock"] = DockStyle.Bottom;
		Layout(find, "btnOKNext", 272, 8, 75, 23, "&OK");
		Layout(find, "btnCancel", 352, 8, 75, 23, "&Cancel");
		Layout(find, "lblFindDescription", 16, 8, 416, 32, "Type a part of the Act! user name or the Handheld Contact user name, then click Search.");
		Layout(find, "lblFindWhat", 16, 48, 72, 20, "Fi&nd what:");
		Layout(find, "txtQuery", 96, 46, 248, 20, null);
		Layout(find, "btnSearch", 352, 44, 75, 23, "&Search");
		Layout(find, "lvResults", 16, 80, 412, 176, null);
		find["ColumnHeader1.Text"] = "Handheld Contact User";
		find["ColumnHeader1.Width"] = 140;
		find["ColumnHeader2.Text"] = "Act! User";
		find["ColumnHeader2.Width"] = 130;
		find["ColumnHeader3.Text"] = "Database";
		find["ColumnHeader3.Width"] = 138;
		Write("Norreren.PELTERIA.WinUI.Forms.FindUserForm", find);

		Dialogs();
	}

	// the dialogs of the e-mail alerts and the administrator password, laid out label over field
	static void Dialogs()
	{
		Hashtable addEmail = new Hashtable();
		Layout(addEmail, "$this", 0, 0, 0, 0, "Add E-mail Address");
		addEmail["$this.ClientSize"] = new Size(368, 110);
		Buttons(addEmail, 70);
		Layout(addEmail, "lblNewEmail", 16, 12, 336, 18, "&E-mail address:");
		Layout(addEmail, "txtEMail", 16, 32, 336, 20, null);
		Write("Norreren.PELTERIA.WinUI.Forms.MUPAddEmailForm", addEmail);

		Hashtable email = new Hashtable();
		Layout(email, "$this", 0, 0, 0, 0, "E-mail Server");
		email["$this.ClientSize"] = new Size(368, 300);
		Buttons(email, 260);
		string[][] rows = {
			new string[] { "SMTPServer", "&SMTP server:" }, new string[] { "SMTPPort", "P&ort:" },
			new string[] { "Authentication", "&Authentication:" }, new string[] { "UserName", "&User name:" },
			new string[] { "Password", "&Password:" }, new string[] { "FromName", "Sent from &name:" },
			new string[] { "FromEMail", "Sent from &e-mail:" } };
		string[] fields = { "txtSMTPServer", "txtSMTPPort", "cmbSMTPAuthenticationMode", "txtUsername", "txtPassword", "txtFromName", "txtFromEMail" };
		for (int i = 0; i < rows.Length; i++)
		{
			Layout(email, "lbl" + rows[i][0], 16, 14 + 28 * i, 110, 18, rows[i][1]);
			Layout(email, fields[i], 130, 12 + 28 * i, 222, 20, null);
		}
		email["txtPassword.PasswordChar"] = '*';
		Layout(email, "btnTestEMail", 16, 214, 110, 23, "&Test E-mail");
		Layout(email, "txtTestStatus", 130, 215, 222, 20, null);
		email["btnTestEMail.ToolTip"] = "Sends a test e-mail to the sender address";
		Write("Norreren.PELTERIA.WinUI.Forms.MUPEmailSettingsForm", email);

		Hashtable password = new Hashtable();
		Layout(password, "$this", 0, 0, 0, 0, "Administrator Password");
		password["$this.ClientSize"] = new Size(368, 160);
		Buttons(password, 120);
		string[][] pwRows = { new string[] { "OldPassword", "&Old password:" }, new string[] { "NewPassword", "&New password:" }, new string[] { "ConfirmNewPassword", "&Confirm password:" } };
		for (int i = 0; i < pwRows.Length; i++)
		{
			Layout(password, "lbl" + pwRows[i][0], 16, 16 + 30 * i, 110, 18, pwRows[i][1]);
			Layout(password, "txt" + pwRows[i][0], 130, 14 + 30 * i, 222, 20, null);
			password["txt" + pwRows[i][0] + ".PasswordChar"] = '*';
		}
		Write("Norreren.PELTERIA.WinUI.Forms.MUPAdminChangePasswordForm", password);
	}

	static void Buttons(Hashtable t, int top)
	{
		Layout(t, "pnlButtons", 0, top, 368, 40, null);
		t["pnlButtons.Dock"] = DockStyle.Bottom;
		Layout(t, "btnOKNext", 192, 8, 75, 23, "&OK");
		Layout(t, "btnCancel", 272, 8, 75, 23, "&Cancel");
	}

	static Hashtable One(string key, object value)
	{
		Hashtable t = new Hashtable();
		t[key] = value;
		return t;
	}

	static void Layout(Hashtable t, string name, int x, int y, int w, int h, string text)
	{
		if (name != "$this")
		{
			t[name + ".Location"] = new Point(x, y);
			t[name + ".Size"] = new Size(w, h);
		}
		if (text != null)
			t[name + ".Text"] = text;
	}

	static void Write(string typeName, Hashtable entries)
	{
		using (ResourceWriter writer = new ResourceWriter(Path.Combine(outDir, typeName + ".resources")))
			foreach (DictionaryEntry e in entries)
			{
				if (e.Value is SerializedImageStream)
				{
					MemoryStream ms = new MemoryStream();
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, e.Value);
					writer.AddResourceData((string)e.Key, typeof(ImageListStreamer).AssemblyQualifiedName, ms.ToArray());
				}
				else
					writer.AddResource((string)e.Key, e.Value);
			}
	}

	static Bitmap Blank(int width, int height)
	{
		return new Bitmap(width, height, PixelFormat.Format32bppArgb);
	}

	// An image list stream in the serialized form ImageListStreamer reads: "MSFt", then run-length
	// pairs (count, byte) of: the image list header, the image strip as a 32-bit BMP (4 images a row)
	// and its mask as a second BMP.
	static object ImageStream(int count, int size)
	{
		int rows = (count + 3) / 4;
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write((byte)'I'); w.Write((byte)'L'); w.Write((short)0x101);
		w.Write((ushort)count); w.Write((ushort)count); w.Write((ushort)4); w.Write((ushort)size); w.Write((ushort)size);
		w.Write(-1); w.Write((ushort)0x21);
		for (int i = 0; i < 4; i++) w.Write((short)-1);
		Bmp(w, size * 4, size * rows, 0);
		Bmp(w, size * 4, size * rows, 0xFF);
		w.Flush();
		byte[] raw = ms.ToArray();
		MemoryStream rle = new MemoryStream();
		rle.Write(new byte[] { (byte)'M', (byte)'S', (byte)'F', (byte)'t' }, 0, 4);
		for (int i = 0; i < raw.Length; )
		{
			int n = 1;
			while (i + n < raw.Length && n < 255 && raw[i + n] == raw[i]) n++;
			rle.WriteByte((byte)n);
			rle.WriteByte(raw[i]);
			i += n;
		}
		return new SerializedImageStream(rle.ToArray());
	}

	// a 32-bit BMP file of one byte value (the mask: 0xFF = transparent) whose size field holds the
	// header length, as the image list reader expects
	static void Bmp(BinaryWriter w, int width, int height, byte fill)
	{
		int data = width * height * 4;
		w.Write((byte)'B'); w.Write((byte)'M'); w.Write(54); w.Write(0); w.Write(54);
		w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)32);
		w.Write(0); w.Write(data); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
		byte[] pixels = new byte[data];
		for (int i = 0; i < data; i++) pixels[i] = fill;
		w.Write(pixels);
	}

	[Serializable]
	class SerializedImageStream : System.Runtime.Serialization.ISerializable
	{
		byte[] data;
		public SerializedImageStream(byte[] data) { this.data = data; }
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.SetType(typeof(ImageListStreamer));
			info.AddValue("Data", data);
		}
	}

	// a transparent icon: ICO header + one 32-bit DIB image with an empty AND mask
	static Icon Ico(int size)
	{
		int maskStride = ((size + 31) / 32) * 4;
		int imageBytes = 40 + size * size * 4 + maskStride * size;
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write((short)0); w.Write((short)1); w.Write((short)1);
		w.Write((byte)size); w.Write((byte)size); w.Write((byte)0); w.Write((byte)0);
		w.Write((short)1); w.Write((short)32); w.Write(imageBytes); w.Write(22);
		w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
		w.Write(0); w.Write(size * size * 4 + maskStride * size); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
		w.Write(new byte[size * size * 4]);
		w.Write(new byte[maskStride * size]);
		w.Flush();
		ms.Position = 0;
		return new Icon(ms);
	}
}
