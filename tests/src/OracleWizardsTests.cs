/*
 * Tests three groups of code: the byte helpers and block cipher mode transforms, the rules that
 * turn database names into class member names, and the wizards that generate classes for object
 * types and packages. The cipher tests share a fixed key, IV and 48-byte plaintext, and they build
 * a fresh transform for each use through Transform, so chaining always starts from the IV. The
 * wizard tests set the static ConnectionPage.LastConnectionString before creating a wizard. They
 * then page through it with ButtonNext against the sample server and check the source and project
 * files written into a fresh sample solution.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design;
using Devart.Cryptography;
using Devart.Data.Oracle.Wizards;
using Ide;
using Xunit;

namespace Tests
{
	public class OracleWizardsTests
	{
		/// <summary>
		/// Fixed inputs keep every run deterministic. The plaintext is three 16-byte AES blocks, so
		/// no padding is involved.
		/// </summary>
		private static readonly byte[] Key = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
		private static readonly byte[] IV = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
		private static readonly byte[] Plain = Enumerable.Range(0, 48).Select(i => (byte)(i * 7)).ToArray();

		[Fact]
		public void ByteHelpersReadWriteAndCompare()
		{
			byte[] block = { 1, 2, 3, 4, 0x85, 6, 7, 8 };
			// A little-endian read takes bytes 1, 2, 3, 4 as 0x04030201, and a big-endian read
			// takes them as 0x01020304. The 64-bit read takes all eight bytes big-endian.
			Assert.Equal(0x04030201u, ByteUtils.ReadUInt32LittleEndian(block, 0));
			Assert.Equal(0x01020304u, ByteUtils.ReadUInt32BigEndian(block, 0));
			Assert.Equal(0x0102030485060708ul, ByteUtils.ReadUInt64BigEndian(block));
			byte[] written = new byte[8];
			ByteUtils.WriteUInt32LittleEndian(0x04030201u, written, 0);
			ByteUtils.WriteUInt32BigEndian(0x85060708u, written, 4);
			// Writing the same values back, with the second word big-endian at offset 4, must
			// rebuild the original block.
			Assert.Equal(block.Take(4).Concat(block.Skip(4)), written);
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, ByteUtils.UInt32sToBytesBigEndian(new[] { 0x01020304u }));

			byte[] target = { 0xF0, 0x0F, 0xFF };
			// Two 0xFF bytes are XORed into target from index 1: 0x0F becomes 0xF0 and 0xFF
			// becomes 0x00, while index 0 is untouched.
			ByteUtils.XorBytes(new byte[] { 0xFF, 0xFF }, 0, 2, target, 1);
			Assert.Equal(new byte[] { 0xF0, 0xF0, 0x00 }, target);

			Assert.Equal(2, ByteUtils.CompareBytesAt(new byte[] { 1, 5 }, 0, new byte[] { 1, 7 }, 0, 2));
			// The expected -1 holds even though the first byte 9 is greater than 1.
			Assert.Equal(-1, ByteUtils.CompareByteArrays(new byte[] { 9, 9 }, new byte[] { 1 }));
			// Bytes 7, 7 from index 1 equal two repeats of 7, giving 0, and ResizeArray pads the
			// grown array with zero.
			Assert.Equal(0, ByteUtils.CompareToRepeatedByte(new byte[] { 0, 7, 7 }, 1, 2, 7));
			Assert.Equal(new byte[] { 1, 2, 0 }, ByteUtils.ResizeArray(new byte[] { 1, 2 }, 3));
		}

		/// <summary>
		/// Each call creates its own Aes with the fixed key and IV and its own mode object. Any
		/// mode name other than ECB, CBC or CFB falls through to OFB.
		/// </summary>
		private static BlockCipherTransform Transform(string mode, bool encrypt)
		{
			Aes aes = Aes.Create();
			aes.Key = Key;
			aes.IV = IV;
			Cipher cipher = new Cipher(aes, encrypt);
			switch (mode)
			{
				case "ECB": return new EcbTransform(cipher);
				case "CBC": return new CbcTransform(cipher);
				case "CFB": return new CfbTransform(cipher);
				default: return new OfbTransform(cipher);
			}
		}

		[Theory]
		[InlineData("ECB")]
		[InlineData("CBC")]
		[InlineData("CFB")]
		[InlineData("OFB")]
		public void CipherModesRoundTripAcrossCalls(string mode)
		{
			byte[] whole = Transform(mode, true).TransformFinalBlock(Plain, 0, Plain.Length);
			BlockCipherTransform encryptor = Transform(mode, true);
			byte[] pieces = new byte[48];
			// Splitting the data over two calls on one encryptor, 16 then 32 bytes, must match the
			// single call, so each mode carries its chaining state from one call to the next.
			encryptor.TransformBlock(Plain, 0, 16, pieces, 0);
			encryptor.TransformBlock(Plain, 16, 32, pieces, 16);
			Assert.Equal(whole, pieces);
			MemoryStream streamed = new MemoryStream();
			// Disposing the CryptoStream flushes the last block, so the streamed bytes are read
			// only after the using block.
			using (CryptoStream stream = new CryptoStream(streamed, Transform(mode, true), CryptoStreamMode.Write))
				stream.Write(Plain, 0, Plain.Length);
			Assert.Equal(whole, streamed.ToArray());
			Assert.NotEqual(Plain, whole);
			// The ciphertext is as long as the plaintext, and a decrypting transform restores the
			// original.
			Assert.Equal(Plain, Transform(mode, false).TransformFinalBlock(whole, 0, whole.Length));
		}

		[Fact]
		public void ModesFollowTheFrameworkCipher()
		{
			Aes aes = Aes.Create();
			aes.Key = Key;
			aes.IV = IV;
			// Padding is off, so the framework's 48-byte output can match the mode transforms,
			// which add none.
			aes.Padding = PaddingMode.None;
			aes.Mode = CipherMode.CBC;
			Assert.Equal(aes.CreateEncryptor().TransformFinalBlock(Plain, 0, 48), Transform("CBC", true).TransformFinalBlock(Plain, 0, 48));
			aes.Mode = CipherMode.ECB;
			ICryptoTransform ecb = aes.CreateEncryptor();
			Assert.Equal(ecb.TransformFinalBlock(Plain, 0, 48), Transform("ECB", true).TransformFinalBlock(Plain, 0, 48));

			// CFB: C1 = P1 ^ E(IV), C2 = P2 ^ E(C1); OFB: C1 = P1 ^ E(IV), C2 = P2 ^ E(E(IV)).
			byte[] cfb = Transform("CFB", true).TransformFinalBlock(Plain, 0, 32);
			byte[] ofb = Transform("OFB", true).TransformFinalBlock(Plain, 0, 32);
			// E(IV) comes from the ECB encryptor applied to the IV, since ECB encrypts each block
			// on its own.
			byte[] e1 = ecb.TransformFinalBlock(IV, 0, 16);
			Assert.Equal(Xor(Plain.Take(16), e1), cfb.Take(16));
			// The second CFB block uses the first ciphertext block, while the second OFB block
			// uses e1 itself.
			Assert.Equal(Xor(Plain.Skip(16).Take(16), ecb.TransformFinalBlock(cfb, 0, 16)), cfb.Skip(16));
			Assert.Equal(Xor(Plain.Skip(16).Take(16), ecb.TransformFinalBlock(e1, 0, 16)), ofb.Skip(16));
		}

		private static byte[] Xor(System.Collections.Generic.IEnumerable<byte> a, System.Collections.Generic.IEnumerable<byte> b)
		{
			// Zip stops at the shorter sequence, so the result is as long as the shorter input.
			return a.Zip(b, (x, y) => (byte)(x ^ y)).ToArray();
		}

		[Fact]
		public void TransformRejectsBadBlocks()
		{
			ICryptoTransform transform = Transform("CBC", true);
			Assert.Equal(16, transform.InputBlockSize);
			// Each call is rejected: 20 is not a multiple of the 16-byte block, 40 plus 16 runs
			// past the 48-byte input, a negative offset is out of range, and the output buffer is
			// null.
			Assert.Throws<ArgumentException>(() => transform.TransformBlock(Plain, 0, 20, new byte[32], 0));
			Assert.Throws<ArgumentException>(() => transform.TransformBlock(Plain, 40, 16, new byte[16], 0));
			Assert.Throws<ArgumentOutOfRangeException>(() => transform.TransformBlock(Plain, -1, 16, new byte[16], 0));
			Assert.Throws<ArgumentNullException>(() => transform.TransformBlock(Plain, 0, 16, null, 0));
		}

		[Theory]
		[InlineData("Capitalized", true, true, "ORDER_ITEM", "OrderItem")]
		[InlineData("Capitalized", false, true, "ORDER_ITEM", "orderItem")]
		[InlineData("Capitalized", true, true, "1ST_NAME:2", "StName")]
		[InlineData("Lowercase", true, false, "Order_Item", "order_item")]
		[InlineData("Uppercase", true, true, "\"my name\"", "MYNAME")]
		[InlineData("Unchanged", true, true, "Order_Item", "OrderItem")]
		public void NamesFollowCaseAndUnderscoreOptions(string nameCase, bool firstUpper, bool removeUnderscores, string name, string expected)
		{
			ProjectSettings settings = new ProjectSettings { CaseDefinition = (NameCase)Enum.Parse(typeof(NameCase), nameCase), RemoveUnderscores = removeUnderscores };
			Assert.Equal(expected, settings.GetNameForClass(name, firstUpper));
		}

		/// <summary>
		/// Calls the page's private BeforeExpand handler by reflection, with a null sender, so a
		/// type node gets its attribute child nodes without a real expand event. This depends on
		/// the handler's exact name.
		/// </summary>
		private static void ExpandType(ObjectsWizardPage page, TreeNode node)
		{
			typeof(ObjectsWizardPage).GetMethod("tvObjects_BeforeExpand", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(page, new object[] { null, new TreeViewCancelEventArgs(node, false, TreeViewAction.Expand) });
		}

		[Fact]
		public void ObjectsWizardWritesChosenTypesWithChosenAttributes()
		{
			DteModel ide = Sample.Solution();
			IIdeProject project = Sample.Project(ide, "App");
			// The connection page takes its string from this static field, so each wizard test
			// sets it before creating the wizard.
			ConnectionPage.LastConnectionString = Sample.ConnectionString();
			using (GeneratorOptions wizard = new GeneratorOptions(null, project, "App"))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				ObjectsWizardPage page = (ObjectsWizardPage)wizard.CurrentPage;
				TreeView tree = Sample.Find<TreeView>(page);
				// Only object types are listed, in name order.
				Assert.Equal(new[] { "HR.ADDRESS_T", "HR.PERSON_T" }, tree.Nodes.Cast<TreeNode>().Select(node => node.Text));
				tree.Nodes[0].Checked = true;
				TreeNode personType = tree.Nodes[1];
				personType.Checked = true;
				ExpandType(page, personType);
				Assert.Equal(new[] { "BIRTH_DATE", "FIRST_NAME", "HOME_ADDRESS", "PERSON_ID", "PHONES" }, personType.Nodes.Cast<TreeNode>().Select(node => node.Text));
				// Node 4 is PHONES, and unchecking it leaves that attribute out of PersonT.cs.
				personType.Nodes[4].Checked = false;
				wizard.ButtonNext.PerformClick();
				Assert.Equal(DialogResult.OK, wizard.DialogResult);
			}

			string app = ide.Project("App").Folder;
			string person = File.ReadAllText(Path.Combine(app, "PersonT.cs"));
			Assert.Contains("namespace SampleApp", person);
			Assert.Contains("public class PersonT : Devart.Data.Oracle.ICustomOracleObject", person);
			Assert.Contains("public AddressT HomeAddress", person);
			Assert.Contains("public string FirstName", person);
			Assert.DoesNotContain("Phones", person);
			// The overloaded method FORMAT_NAME:2 becomes FormatName1 in C#, yet it is still
			// called by its suffixed name.
			Assert.Contains("public string FormatName1(OracleConnection connection, decimal style)", person);
			Assert.Contains("OracleObject.ExecuteMethod(this, connection, \"HR.PERSON_T\", \"FORMAT_NAME:2\", parameters)", person);
			Assert.Contains("public void Move(OracleConnection connection, AddressT newAddress)", person);
			string address = File.ReadAllText(Path.Combine(app, "AddressT.cs"));
			Assert.Contains("oracleObjectOci[\"Zip_Code\"] = this.zipCode1;", address);
			Assert.Contains("OracleObject.ExecuteMethod(this, connection, \"HR.ADDRESS_T\", \"DEFAULT_CITY\", parameters)", address);
			string projectFile = File.ReadAllText(Path.Combine(app, "App.csproj"));
			Assert.Contains("<Compile Include=\"PersonT.cs\" />", projectFile);
			Assert.Contains("<Reference Include=\"Devart.Data.Oracle\" />", projectFile);
			// The generated file is added to the project along with a library reference and opened
			// in the editor.
			Assert.Equal("PersonT.cs", ide.ActiveWindow.Caption);
		}

		[Fact]
		public void ObjectsWizardAsksForAtLeastOneObject()
		{
			ConnectionPage.LastConnectionString = Sample.ConnectionString();
			using (GeneratorOptions wizard = new GeneratorOptions(null, Sample.Project(Sample.Solution(), "App"), "App"))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				// With no object checked, Next shows a message and the objects page stays current.
				string message = WinFormsDriver.WhileShown(() => wizard.ButtonNext.PerformClick(), form => form != wizard ? WinFormsDriver.AllText(form) : null);
				Assert.Contains("Please select at least one Oracle object.", message);
				Assert.IsType<ObjectsWizardPage>(wizard.CurrentPage);
			}
		}

		[Fact]
		public void ConnectionPageKeepsTheWizardOnAFailedConnection()
		{
			ConnectionPage.LastConnectionString = Sample.ConnectionString("NOBODY");
			using (GeneratorOptions wizard = new GeneratorOptions(null, Sample.Project(Sample.Solution(), "App"), "App"))
			{
				wizard.Show();
				// A user the sample server rejects makes Next show the server's ORA-01017 error
				// and keeps the connection page.
				string message = WinFormsDriver.WhileShown(() => wizard.ButtonNext.PerformClick(), form => form != wizard ? WinFormsDriver.AllText(form) : null);
				Assert.Contains("ORA-01017", message);
				Assert.IsType<ConnectionPage>(wizard.CurrentPage);
			}
		}

		[Fact]
		public void PackageWizardWritesWrapperClass()
		{
			DteModel ide = Sample.Solution();
			ConnectionPage.LastConnectionString = Sample.ConnectionString();
			using (OracleWizard wizard = new OracleWizard(Sample.Project(ide, "App"), "App"))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				ListBox packages = Sample.Find<ListBox>(wizard.CurrentPage);
				Assert.Equal(new[] { "HR.EMP_PKG" }, packages.Items.Cast<object>().Select(item => item.ToString()));
				wizard.ButtonNext.PerformClick();
				// The class name defaults to the capitalized form of EMP_PKG, and the last page's
				// Next button reads Finish.
				Assert.Equal("EmpPkg", Sample.Find<TextBox>(wizard.CurrentPage, box => box.Name == "edTypeName").Text);
				Assert.Equal("Finish", wizard.ButtonNext.Text);
				wizard.ButtonNext.PerformClick();
			}

			string code = File.ReadAllText(Path.Combine(ide.Project("App").Folder, "EmpPkg.cs"));
			Assert.Contains("namespace SampleApp", code);
			Assert.Contains("public EmpPkg(OracleConnection connection)", code);
			Assert.Contains("public decimal GetSalary(decimal pId)", code);
			Assert.Contains("new OracleCommand(\"HR.EMP_PKG.GET_SALARY\", this.connection)", code);
			Assert.Contains("return Convert.ToDecimal(command.Parameters[\"RESULT\"].Value);", code);
			// Argument directions decide the parameter modifiers: an out argument gives out, and
			// the IN/OUT P_AMOUNT gives ref. A function's value is read from the RESULT parameter.
			Assert.Contains("public void Hire(string pName, decimal pSalary, out decimal pId)", code);
			Assert.Contains("public void RaiseSalary(decimal pId, ref decimal pAmount)", code);
			Assert.Contains("public void ResetAll()", code);
			Assert.Contains("<Compile Include=\"EmpPkg.cs\" />", File.ReadAllText(ide.Project("App").File));
		}

		[Fact]
		public void PackageWizardTakesCodeOptionsAndLanguage()
		{
			DteModel ide = Sample.Solution();
			ConnectionPage.LastConnectionString = Sample.ConnectionString();
			using (OracleWizard wizard = new OracleWizard(Sample.Project(ide, "Vb"), "Vb"))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				// The nullable option set on the command here shows as checked on the next page.
				wizard.GetOracleCommand().UseNullableTypes = true;
				wizard.ButtonNext.PerformClick();
				// Upper case yields EMPPKG, GETSALARY and PID. The namespace box is found by its
				// default text, which is the VB project's root namespace.
				Sample.Find<RadioButton>(wizard.CurrentPage, button => button.Text == "U&pper").Checked = true;
				Assert.True(Sample.Find<CheckBox>(wizard.CurrentPage, box => box.Text == "Use &Nullable types").Checked);
				Sample.Find<TextBox>(wizard.CurrentPage, box => box.Text == "VbApp").Text = "VbApp.Data";
				wizard.ButtonNext.PerformClick();
			}

			string code = File.ReadAllText(Path.Combine(ide.Project("Vb").Folder, "EMPPKG.vb"));
			Assert.Contains("Namespace VbApp.Data", code);
			Assert.Contains("Public Function GETSALARY(ByVal PID As System.Nullable(Of Decimal)) As System.Nullable(Of Decimal)", code);
			Assert.Contains("If PID.HasValue Then", code);
		}

		[Fact]
		public void WebSiteClassesGoToAppCode()
		{
			DteModel ide = Sample.Solution();
			ConnectionPage.LastConnectionString = Sample.ConnectionString();
			using (OracleWizard wizard = new OracleWizard(Sample.Project(ide, "Site"), "Site"))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				wizard.ButtonNext.PerformClick();
				wizard.ButtonNext.PerformClick();
			}
			// The Site project has only web.config, and generated classes go into its App_Code
			// folder.
			Assert.True(File.Exists(Path.Combine(ide.Project("Site").Folder, "App_Code", "EmpPkg.cs")));
			Assert.Equal("EmpPkg.cs", ide.ActiveWindow.Caption);
		}

		[Fact]
		public void PackageWizardDisablesNextWithoutPackages()
		{
			ConnectionPage.LastConnectionString = Sample.ConnectionString("SCOTT");
			using (OracleWizard wizard = new OracleWizard(Sample.Project(Sample.Solution(), "App"), "App"))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				// SCOTT owns no package, so the list is empty and Next stays disabled.
				Assert.Empty(Sample.Find<ListBox>(wizard.CurrentPage).Items);
				Assert.False(wizard.ButtonNext.Enabled);
			}
		}
	}
}
