using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Devart.Common;
using Devart.Common.Design;
using Devart.Cryptography;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Wizards;
using Ide;

namespace Examples
{
	internal static class OracleWizards
	{
		/// <summary>
		/// bytes HEX [HEX] reads the first four bytes both ways, XORs the second into the first
		/// and compares them.
		/// </summary>
		public static void Bytes(string[] args)
		{
			byte[] first = Hex(args[0]);
			Console.WriteLine("little endian 0x{0:X8}, big endian 0x{1:X8}", ByteUtils.ReadUInt32LittleEndian(first, 0), ByteUtils.ReadUInt32BigEndian(first, 0));
			if (first.Length >= 8)
				Console.WriteLine("64-bit big endian 0x{0:X16}", ByteUtils.ReadUInt64BigEndian(first));
			if (args.Length > 1)
			{
				byte[] second = Hex(args[1]);
				Console.WriteLine("compare {0}", ByteUtils.CompareByteArrays(first, second));
				ByteUtils.XorBytes(second, 0, Math.Min(first.Length, second.Length), first, 0);
				Console.WriteLine("xor {0}", BitConverter.ToString(first).Replace("-", ""));
			}
		}

		/// <summary>
		/// cipher ecb|cbc|cfb|ofb encrypt|decrypt KEY IV DATA (hex; AES, whole 16-byte blocks).
		/// </summary>
		public static void Cipher(string[] args)
		{
			Aes aes = Aes.Create();
			aes.Key = Hex(args[2]);
			aes.IV = Hex(args[3]);
			Cipher cipher = new Cipher(aes, args[1] == "encrypt");
			BlockCipherTransform transform;
			switch (args[0])
			{
				case "ecb": transform = new EcbTransform(cipher); break;
				case "cbc": transform = new CbcTransform(cipher); break;
				case "cfb": transform = new CfbTransform(cipher); break;
				default: transform = new OfbTransform(cipher); break;
			}
			Console.WriteLine(BitConverter.ToString(transform.TransformFinalBlock(Hex(args[4]), 0, args[4].Length / 2)).Replace("-", ""));
		}

		/// <summary>
		/// objects-wizard SOLUTIONFOLDER [PROJECT] [USER] [--server SCRIPT] plays the IDE on the folder and the
		/// sample server, and opens the objects wizard from the project's menu.
		/// </summary>
		public static void ObjectsWizard(string[] args)
		{
			IDesignerHost host;
			IIdeProject project;
			string projectName;
			VsIdeProject.GetCurrentProject(OpenIde(args), out host, out project, out projectName);
			OracleObjectsWizardLauncherService.ActivateObjectsWizard(host, project, projectName);
		}

		/// <summary>
		/// package-wizard SOLUTIONFOLDER [PROJECT] [USER] [--server SCRIPT] does the same for the package wizard.
		/// </summary>
		public static void PackageWizard(string[] args)
		{
			IDesignerHost host;
			IIdeProject project;
			string projectName;
			VsIdeProject.GetCurrentProject(OpenIde(args), out host, out project, out projectName);
			OraclePackWizardLauncherService.ActivatePackageWizard(host, project, projectName);
		}

		/// <summary>
		/// Loads the solution folder, selects the project, and makes the sample server (or one built
		/// from the script given with --server) the connection the wizards offer.
		/// </summary>
		internal static EnvDTE._DTE OpenIde(string[] arguments)
		{
			List<string> args = arguments.ToList();
			string server = CreateServer(args);
			DteModel ide = new DteModel(args[0]);
			if (args.Count > 1)
				ide.SelectedProject = ide.Project(args[1]);
			ConnectionPage.LastConnectionString = "Data Source=" + server + ";User Id=" + (args.Count > 2 ? args[2] : "HR");
			return (EnvDTE._DTE)ide.Dte;
		}

		/// <summary>
		/// Builds this run's own server file (deleted when the run ends) from the script that follows
		/// --server (taken out of the arguments), or from the sample script.
		/// </summary>
		internal static string CreateServer(List<string> args)
		{
			string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.sql");
			int option = args.IndexOf("--server");
			if (option >= 0)
			{
				script = args[option + 1];
				args.RemoveRange(option, 2);
			}
			string file = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".db");
			OracleServer.Create(file, script);
			AppDomain.CurrentDomain.ProcessExit += delegate { File.Delete(file); };
			return file;
		}

		private static byte[] Hex(string text)
		{
			return Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
		}
	}
}
