/*
 * Generates and saves a package's wrapper class through CodeDom. Generate picks a code provider
 * from settings.Language, works out the output file, builds a compile unit around CreateClass and
 * adds the written file to the project. CreateClass lists the package's procedures over the live
 * connection, derives each one's parameters from the server and hands the command to CreateMethod.
 * CreateMethod turns those parameters into method arguments and statements, and ReadBack builds
 * the code that copies a value out after execution. The naming helper made from the settings
 * supplies every class, method and argument name.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Wizards
{
	/// <summary>
	/// Writes the wrapper class of a package: it keeps a connection and has one method per
	/// procedure and function of the package, which runs it as a stored procedure and hands back
	/// its OUT and IN OUT values and its result. Names, types and the project handling are those of
	/// the objects wizard.
	/// </summary>
	internal class PackageWrapperGenerator
	{
		private readonly OracleConnection connection;
		private readonly ProjectSettings settings;
		private readonly OracleObjectWizard generator;

		public PackageWrapperGenerator(OracleConnection connection, ProjectSettings settings)
		{
			this.connection = connection;
			this.settings = settings;
			// Built by CreateNaming from the same settings GetNameForClass uses, so names follow
			// one case and underscore rule; it also gets the connection so it can list the
			// package's procedures.
			generator = settings.CreateNaming();
			generator.Connection = connection;
		}

		public string Generate(EnvDTE.Project project)
		{
			CodeDomProvider provider;
			switch (settings.Language)
			{
				case DotNetLanguage.VBNet:
					provider = new Microsoft.VisualBasic.VBCodeProvider();
					break;
				case DotNetLanguage.Pascal:
					provider = (CodeDomProvider)Activator.CreateInstance(Utils.GetPascalCodeDomProviderType());
					break;
				// C# is used for CSharp and for any other language value.
				default:
					provider = new Microsoft.CSharp.CSharpCodeProvider();
					break;
			}
			string folder = (string)project.Properties.Item("FullPath").Value;
			// When IsVsWebSite reports a web site, the file goes into its App_Code folder;
			// CreateDirectory does nothing when the folder already exists.
			if (generator.IsVsWebSite(project))
				folder = Path.Combine(folder, "App_Code");
			Directory.CreateDirectory(folder);
			// Example: TypeName "EmpPkg" with the C# provider, whose FileExtension is "cs", gives
			// EmpPkg.cs in that folder; an existing file of that name is overwritten by the
			// StreamWriter below.
			string path = Path.Combine(folder, settings.TypeName + "." + provider.FileExtension);

			CodeNamespace ns = new CodeNamespace(settings.NameSpace);
			ns.Imports.Add(new CodeNamespaceImport("System"));
			ns.Imports.Add(new CodeNamespaceImport("System.Data"));
			ns.Imports.Add(new CodeNamespaceImport("Devart.Data.Oracle"));
			ns.Types.Add(CreateClass());
			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(ns);
			CodeGeneratorOptions options = new CodeGeneratorOptions();
			options.BlankLinesBetweenMembers = true;
			options.IndentString = "  ";
			// The writer is closed before the file is added to the project, so the project gets
			// the complete file.
			using (StreamWriter writer = new StreamWriter(path))
				provider.GenerateCodeFromCompileUnit(unit, writer, options);
			generator.AddWrapperClassFileToProject(project, path);
			return path;
		}

		private CodeTypeDeclaration CreateClass()
		{
			CodeTypeDeclaration type = new CodeTypeDeclaration(settings.TypeName);
			type.Members.Add(new CodeMemberField("OracleConnection", "connection"));
			CodeConstructor constructor = new CodeConstructor();
			constructor.Attributes = MemberAttributes.Public;
			constructor.Parameters.Add(new CodeParameterDeclarationExpression("OracleConnection", "connection"));
			// The field is reached through this, because the constructor parameter of the same
			// name hides it.
			constructor.Statements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "connection"),
				new CodeArgumentReferenceExpression("connection")));
			type.Members.Add(constructor);

			ArrayList methodNames = new ArrayList();
			// The name list passed to GetClassName starts with the class's own name, since C# does
			// not allow a member named like its enclosing type.
			methodNames.Add(settings.TypeName);
			foreach (string procedure in generator.GetProcList(settings.CommandText, settings.ObjectName))
			{
				// Owner, package and procedure are joined into the full stored procedure name,
				// e.g. SCOTT.EMP_PKG.GET_SAL.
				OracleCommand command = new OracleCommand(settings.CommandText + "." + settings.ObjectName + "." + procedure, connection);
				command.CommandType = CommandType.StoredProcedure;
				// Parameter names, types and directions come from the server, so the generated
				// method matches the procedure as the database defines it.
				OracleCommandBuilder.DeriveParameters(command);
				string name = settings.GetNameForClass(procedure, true);
				type.Members.Add(CreateMethod(generator.GetClassName(methodNames, name == "" ? "Method" : name, settings.Language == DotNetLanguage.VBNet), command));
			}
			return type;
		}

		private CodeMemberMethod CreateMethod(string methodName, OracleCommand command)
		{
			CodeMemberMethod method = new CodeMemberMethod();
			method.Name = methodName;
			method.Attributes = MemberAttributes.Final | MemberAttributes.Public;
			CodeVariableReferenceExpression commandVariable = new CodeVariableReferenceExpression("command");
			CodeVariableReferenceExpression parameterVariable = new CodeVariableReferenceExpression("parameter");
			// The generated method creates a new command on each call, with the text derived here
			// and the instance's connection.
			method.Statements.Add(new CodeVariableDeclarationStatement("OracleCommand", "command", new CodeObjectCreateExpression("OracleCommand",
				new CodePrimitiveExpression(command.CommandText), new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "connection"))));
			method.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(commandVariable, "CommandType"),
				new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(CommandType)), "StoredProcedure")));
			method.Statements.Add(new CodeVariableDeclarationStatement("OracleParameter", "parameter"));

			// The locals' names are taken, so arguments are named around them.
			ArrayList argumentNames = new ArrayList();
			argumentNames.Add("command");
			argumentNames.Add("parameter");
			List<CodeStatement> readBacks = new List<CodeStatement>();
			CodeStatement returnResult = null;
			// Counts only arguments, not the return value, so the fallback names run param1,
			// param2 in argument order.
			int position = 0;
			foreach (OracleParameter parameter in command.Parameters)
			{
				Type type = OracleObjectWizard.GetTypeForValue(parameter.OracleDbType, settings.UseNullableTypes, parameter.ArrayLength > 0);
				// The OracleDbType is emitted as a field reference by its enum member name, e.g.
				// OracleDbType.Number, not as a number.
				method.Statements.Add(new CodeAssignStatement(parameterVariable, new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(commandVariable, "Parameters"), "Add", new CodeObjectCreateExpression("OracleParameter",
					new CodePrimitiveExpression(parameter.ParameterName),
					new CodeFieldReferenceExpression(new CodeTypeReferenceExpression("OracleDbType"), parameter.OracleDbType.ToString())))));
				method.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(parameterVariable, "Direction"),
					new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(ParameterDirection)), parameter.Direction.ToString())));
				if (parameter.ObjectTypeName != null)
					method.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(parameterVariable, "ObjectTypeName"),
						new CodePrimitiveExpression(parameter.ObjectTypeName)));
				// In the generated code this reads command.Parameters[name].Value after execution;
				// both the result and the OUT values are read through it.
				CodeExpression value = new CodePropertyReferenceExpression(new CodeIndexerExpression(
					new CodePropertyReferenceExpression(commandVariable, "Parameters"), new CodePrimitiveExpression(parameter.ParameterName)), "Value");
				// A return value sets the method's return type and gets no argument; continue also
				// skips the position count.
				if (parameter.Direction == ParameterDirection.ReturnValue)
				{
					method.ReturnType = new CodeTypeReference(type);
					returnResult = ReadBack(value, type, null);
					continue;
				}

				position++;
				string name = settings.GetNameForClass(parameter.ParameterName, false);
				name = generator.GetClassName(argumentNames, name == "" ? "param" + position : name, settings.Language == DotNetLanguage.VBNet);
				CodeParameterDeclarationExpression argument = new CodeParameterDeclarationExpression(type, name);
				// Input becomes a plain argument, InputOutput a ref argument, and Output an out
				// argument.
				argument.Direction = parameter.Direction == ParameterDirection.Input ? FieldDirection.In
					: parameter.Direction == ParameterDirection.InputOutput ? FieldDirection.Ref : FieldDirection.Out;
				method.Parameters.Add(argument);
				CodeExpression parameterValue = new CodePropertyReferenceExpression(parameterVariable, "Value");
				// Output arguments have no value to send; InputOutput ones are both sent and read
				// back.
				if (parameter.Direction != ParameterDirection.Output)
				{
					// A nullable argument without a value is sent as DBNull.
					if (settings.UseNullableTypes && Nullable.GetUnderlyingType(type) != null)
						method.Statements.Add(new CodeConditionStatement(new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression(name), "HasValue"),
							new CodeStatement[] { new CodeAssignStatement(parameterValue, new CodeArgumentReferenceExpression(name)) },
							new CodeStatement[] { new CodeAssignStatement(parameterValue, new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value")) }));
					else
						method.Statements.Add(new CodeAssignStatement(parameterValue, new CodeArgumentReferenceExpression(name)));
				}
				if (parameter.Direction != ParameterDirection.Input)
					readBacks.Add(ReadBack(value, type, name));
			}
			// Order matters in the generated body: execute first, then copy the OUT values, and
			// return last, since statements after a return would never run.
			method.Statements.Add(new CodeMethodInvokeExpression(commandVariable, "ExecuteNonQuery"));
			method.Statements.AddRange(readBacks.ToArray());
			if (returnResult != null)
				method.Statements.Add(returnResult);
			return method;
		}

		/// <summary>
		/// Assigns an OUT value to its argument, or returns the result; DBNull gives the type's
		/// default.
		/// </summary>
		private CodeStatement ReadBack(CodeExpression value, Type type, string argument)
		{
			string toValueMethod = OracleObjectWizard.GetToValueMethod(type);
			// When GetToValueMethod names a method, the generated code calls it unqualified on the
			// value; otherwise it casts the value to the type.
			CodeExpression converted = toValueMethod != null ? (CodeExpression)new CodeMethodInvokeExpression(null, toValueMethod, value) : new CodeCastExpression(type, value);
			// DBNull.Value is a single instance, so a reference comparison detects a null value.
			CodeExpression isNull = new CodeBinaryOperatorExpression(value, CodeBinaryOperatorType.IdentityEquality,
				new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value"));
			// A null argument name means the procedure's result; that case returns from the method
			// instead of assigning an argument.
			if (argument == null)
				return new CodeConditionStatement(isNull, new CodeStatement[] { new CodeMethodReturnStatement(generator.GetDefaultMethodValue(type)) },
					new CodeStatement[] { new CodeMethodReturnStatement(converted) });
			CodeArgumentReferenceExpression target = new CodeArgumentReferenceExpression(argument);
			return new CodeConditionStatement(isNull, new CodeStatement[] { new CodeAssignStatement(target, generator.GetDefaultMethodValue(type)) },
				new CodeStatement[] { new CodeAssignStatement(target, converted) });
		}
	}
}
