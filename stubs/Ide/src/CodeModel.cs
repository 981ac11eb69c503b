// Stand-in for the IDE's code model of a C# file: its using directives, namespaces, classes, enums,
// properties and enum members, read from the file's text. RenameSymbol renames a declaration and
// its uses in that file: a type or namespace everywhere in the file, a member inside its type and
// where the file names it through its type (Type.Member); strings and comments are left alone.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EnvDTE;

namespace Ide
{
	public class FileCodeModelModel
	{
		private static readonly Regex TokenPattern = new Regex(@"(?<ws>\s+)|(?<skip>//[^\n]*|/\*[\s\S]*?\*/|@""(?:[^""]|"""")*""|""(?:\\.|[^""\\\n])*""|'(?:\\.|[^'\\\n])*')"
			+ @"|(?<id>@?[A-Za-z_]\w*(?:\.@?[A-Za-z_]\w*)*)|(?<p>.)");
		private static readonly HashSet<string> Keywords = new HashSet<string> { "get", "set", "add", "remove", "else", "try", "finally", "do", "checked", "unchecked", "unsafe", "new", "return" };
		private static readonly Dictionary<string, FileCodeModelModel> Parsed = new Dictionary<string, FileCodeModelModel>();

		private readonly string path;
		internal readonly List<string> Tokens = new List<string>();
		private readonly List<int> code = new List<int>();
		private readonly List<CodeElementModel> elements = new List<CodeElementModel>();

		private FileCodeModelModel(string path)
		{
			this.path = path;
			foreach (Match match in TokenPattern.Matches(File.ReadAllText(path)))
			{
				if (match.Groups["id"].Success || match.Groups["p"].Success)
					code.Add(Tokens.Count);
				Tokens.Add(match.Value);
			}
			Parse();
		}

		/// <summary>
		/// The file's model; it is read again once the file has changed from outside.
		/// </summary>
		public static FileCodeModelModel For(string path)
		{
			FileCodeModelModel model;
			if (!Parsed.TryGetValue(path, out model) || model.Text != File.ReadAllText(path))
				Parsed[path] = model = new FileCodeModelModel(path);
			return model;
		}

		private string Text
		{
			get { return string.Concat(Tokens); }
		}

		public CollectionModel CodeElements
		{
			get { return new CollectionModel(typeof(CodeElement), elements); }
		}

		private string Code(int index)
		{
			return index < code.Count ? Tokens[code[index]] : "";
		}

		private static bool IsName(string token)
		{
			return token.Length > 0 && (char.IsLetter(token[0]) || token[0] == '_' || token[0] == '@');
		}

		private void Parse()
		{
			Stack<CodeElementModel> blocks = new Stack<CodeElementModel>();
			CodeElementModel pending = null;
			for (int i = 0; i < code.Count; i++)
			{
				string token = Code(i);
				CodeElementModel container = blocks.Count > 0 ? blocks.Peek() : null;
				List<CodeElementModel> members = container == null ? elements : container.Members;
				if (token == "using" && IsName(Code(i + 1)) && Code(i + 2) == ";" && (container == null || container.Kind == vsCMElement.vsCMElementNamespace))
					members.Add(new CodeElementModel(this, vsCMElement.vsCMElementImportStmt, code[i + 1], container));
				else if ((token == "namespace" || token == "class" || token == "struct" || token == "interface" || token == "enum") && IsName(Code(i + 1)) && pending == null)
				{
					// Structs and interfaces get the class kind in this stub, unlike the IDE's
					// code model, which reports them as vsCMElementStruct and
					// vsCMElementInterface.
					vsCMElement kind = token == "namespace" ? vsCMElement.vsCMElementNamespace : token == "enum" ? vsCMElement.vsCMElementEnum : vsCMElement.vsCMElementClass;
					pending = kind == vsCMElement.vsCMElementNamespace ? new CodeNamespaceModel(this, code[i + 1], container) : new CodeTypeModel(this, kind, code[i + 1], container);
					members.Add(pending);
					i++;
				}
				else if (token == "{")
				{
					// Properties are the only type members this stub reads: a name right before
					// "{" inside a class counts as one. Methods and fields, which the IDE's code
					// model also lists as members, are not recorded.
					if (pending == null && container != null && container.Kind == vsCMElement.vsCMElementClass && i > 1 && IsName(Code(i - 1))
						&& !Keywords.Contains(Code(i - 1)) && (IsName(Code(i - 2)) || Code(i - 2) == ">" || Code(i - 2) == "]" || Code(i - 2) == "?"))
						members.Add(pending = new CodeElementModel(this, vsCMElement.vsCMElementProperty, code[i - 1], container));
					if (pending != null)
						pending.BodyStart = code[i];
					blocks.Push(pending);
					pending = null;
					if (container != null && blocks.Peek() != null && blocks.Peek().Kind == vsCMElement.vsCMElementEnum)
						ReadEnumMember(blocks.Peek(), i + 1);
				}
				else if (token == "}" && blocks.Count > 0)
				{
					CodeElementModel closed = blocks.Pop();
					if (closed != null)
						closed.BodyEnd = code[i];
				}
				else if (token == "," && container != null && container.Kind == vsCMElement.vsCMElementEnum)
					ReadEnumMember(container, i + 1);
			}
		}

		private void ReadEnumMember(CodeElementModel enumeration, int index)
		{
			if (Code(index) == "{")
				return;
			while (Code(index) == "[")
				while (Code(index++) != "]")
				{
				}
			if (IsName(Code(index)))
				enumeration.Members.Add(new CodeElementModel(this, vsCMElement.vsCMElementVariable, code[index], enumeration));
		}

		internal void Rename(CodeElementModel element, string newName)
		{
			string oldName = element.Name;
			foreach (int index in code)
			{
				string token = Tokens[index];
				if (!IsName(token))
					continue;
				if (element.Kind == vsCMElement.vsCMElementNamespace)
				{
					if (token == oldName || token.StartsWith(oldName + "."))
						Tokens[index] = newName + token.Substring(oldName.Length);
					continue;
				}
				string[] parts = token.Split('.');
				bool inside = element.Parent != null && index > element.Parent.BodyStart && index < element.Parent.BodyEnd;
				for (int part = 0; part < parts.Length; part++)
					if (parts[part] == oldName && (element.Kind == vsCMElement.vsCMElementClass || element.Kind == vsCMElement.vsCMElementEnum
						|| (inside && (part == 0 || parts[part - 1] == "this")) || (part > 0 && parts[part - 1] == element.Parent.Name)))
						parts[part] = newName;
				Tokens[index] = string.Join(".", parts);
			}
			File.WriteAllText(path, Text);
		}
	}

	[StandsFor("CodeElement2")]
	public class CodeElementModel
	{
		private readonly FileCodeModelModel file;
		private readonly int nameToken;

		public CodeElementModel(FileCodeModelModel file, vsCMElement kind, int nameToken, CodeElementModel parent)
		{
			this.file = file;
			this.nameToken = nameToken;
			Kind = kind;
			Parent = parent;
			Members = new List<CodeElementModel>();
		}

		public vsCMElement Kind { get; private set; }

		public CodeElementModel Parent { get; private set; }

		public string Name
		{
			get { return file.Tokens[nameToken]; }
		}

		internal List<CodeElementModel> Members { get; private set; }

		internal int BodyStart { get; set; }

		internal int BodyEnd { get; set; }

		public CollectionModel Children
		{
			get { return new CollectionModel(typeof(CodeElement), Members); }
		}

		/// <summary>
		/// The rename stays within this file in this stub, unlike the IDE's RenameSymbol, which
		/// also updates references in the project's other files.
		/// </summary>
		public void RenameSymbol(string NewName)
		{
			file.Rename(this, NewName);
		}
	}

	[StandsFor("CodeElement2", "CodeNamespace")]
	public class CodeNamespaceModel : CodeElementModel
	{
		public CodeNamespaceModel(FileCodeModelModel file, int nameToken, CodeElementModel parent)
			: base(file, vsCMElement.vsCMElementNamespace, nameToken, parent)
		{
		}

		public new CollectionModel Members
		{
			get { return Children; }
		}
	}

	[StandsFor("CodeElement2", "CodeType", "CodeClass", "CodeClass2", "CodeEnum")]
	public class CodeTypeModel : CodeElementModel
	{
		public CodeTypeModel(FileCodeModelModel file, vsCMElement kind, int nameToken, CodeElementModel parent)
			: base(file, kind, nameToken, parent)
		{
		}

		public new CollectionModel Members
		{
			get { return Children; }
		}
	}
}
