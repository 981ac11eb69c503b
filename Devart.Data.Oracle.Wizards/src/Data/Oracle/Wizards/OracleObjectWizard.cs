/*
 * Generates source files of wrapper classes for Oracle object types and adds them to an EnvDTE
 * project. GenerateWrapperClasses walks ObjectTypes and describes each type over Connection. It
 * then picks a CodeDom provider and a file path for Language, settles clashes with existing files
 * through dialogs, writes the compile unit from CreateWrapperClass, and registers the file.
 * CreateClass builds each class from two constructors, one method per member routine of the type,
 * FromOracleObject and ToOracleObject, and a field and property per selected attribute. GetCase
 * and the numbering in GetClassName form the names, and GetFieldName repeats the field naming so
 * the conversion code refers to the same fields. The per-language flag fCaseSensitive is set
 * inside the generation loop and shapes field names, the null-flag name and the duplicate checks.
 */
namespace Devart.Data.Oracle.Wizards
{
    using Devart.Common;
    using Devart.Common.Design;
    using Devart.Data.Design;
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using VsInterfaces;

    /// <summary>
    /// Settings come in through the properties before generation. While GenerateWrapperClasses
    /// runs, the instance also keeps changing state (fCaseSensitive, fClassFullName, NamespaceName)
    /// that the CodeDom builders below read.
    /// </summary>
    internal class OracleObjectWizard
    {
        /// <summary>
        /// Message of the ArgumentException thrown by GetProcList when the schema or type name is
        /// empty.
        /// </summary>
        private const string constNamesIsEmpty = "Schema and objects names cannot be empty.";
        /// <summary>
        /// Format string with the file name as its only placeholder; the three answers drive the
        /// overwrite/rename/cancel loop in GenerateWrapperClasses.
        /// </summary>
        private const string constWarningFileExists = "File {0} already exists in the project folder.\r\nPress 'Yes' to overwrite it.\r\nPress 'No' to rename OracleObject.\r\nPress 'Cancel' to exit wizard.";
        /// <summary>
        /// Used to describe object types, derive routine parameters and query the member list;
        /// GenerateWrapperClasses opens it if it is not open.
        /// </summary>
        private OracleConnection connection = null;
        /// <summary>
        /// Keyed by Oracle type name, with ObjectTypeInfo values. It is both the work list for
        /// GenerateWrapperClasses and the lookup that maps an attribute's or parameter's object
        /// type, by OracleType.Name, to a generated wrapper class.
        /// </summary>
        private SortedList objectTypes = null;
        /// <summary>
        /// Written into each generated CodeNamespace, and rewritten by GenerateWrapperClasses
        /// depending on the language and the project root namespace; the rewrite persists for later
        /// entries.
        /// </summary>
        private string namespaceName = "";
        /// <summary>
        /// Casing mode applied by GetCase. Apart from Capitalized, it also forces the m prefix on
        /// field names in CreateClass and GetFieldName.
        /// </summary>
        private NameCase nameCase = NameCase.Capitalized;
        /// <summary>
        /// When set, GetCase drops underscores and capitalizes the letter that follows one.
        /// </summary>
        private bool removeUnderscores = true;
        private bool isGenerating = false;
        private IDesignerHost fHost = null;
        /// <summary>
        /// Selects the CodeDom provider, the file extension, the namespace handling and
        /// fCaseSensitive; any other value ends generation with an exception.
        /// </summary>
        private DotNetLanguage fLanguage;
        /// <summary>
        /// Turns value-typed fields, properties, parameters and return types into
        /// Nullable&lt;T&gt;. This changes the defaults from GetDefaultMethodValue and adds
        /// HasValue checks for input arguments.
        /// </summary>
        private bool fUseNullableTypes;
        /// <summary>
        /// Namespace-qualified name of the class being written. It is recomputed on each pass of
        /// the file-name loop.
        /// </summary>
        private string fClassFullName;
        /// <summary>
        /// True for C#, false for VB.NET and Pascal; decides the m prefix, the null-flag field name
        /// and whether duplicate names are compared with or without case.
        /// </summary>
        private bool fCaseSensitive = false;
        /// <summary>
        /// Supplies PascalCodeDomProviderType, where typeof(object) means no provider type is set.
        /// </summary>
        private GeneratorOptions generatorOptions;

        /// <summary>
        /// Only the generator options come in here; connection, selected types, language and naming
        /// settings are set through the properties before GenerateWrapperClasses is called.
        /// </summary>
        public OracleObjectWizard(GeneratorOptions generatorOptions)
        {
            this.generatorOptions = generatorOptions;
        }
        #region Properties

        public OracleConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        public SortedList ObjectTypes
        {
            get { return objectTypes; }
            set { objectTypes = value; }
        }

        public string NamespaceName
        {
            get { return namespaceName; }
            set { namespaceName = value; }
        }

        public NameCase NameCase
        {
            get { return nameCase; }
            set { nameCase = value; }
        }

        public bool RemoveUnderscores
        {
            get { return removeUnderscores; }
            set { removeUnderscores = value; }
        }

        public bool UseNullableTypes
        {
            get { return fUseNullableTypes; }
            set { fUseNullableTypes = value; }
        }

        public bool IsGenerating
        {
            get { return isGenerating; }
            set { isGenerating = value; }
        }

        public IDesignerHost DesignerHost
        {
            get { return fHost; }
            set { fHost = value; }
        }

        public DotNetLanguage Language
        {
            get { return fLanguage; }
            set { fLanguage = value; }
        }

        #endregion

        /// <summary>
        /// Writes one file per entry of ObjectTypes whose described type is an object. When a type
        /// cannot be described, the user chooses to skip it or to abort with an exception; files
        /// already written and added for earlier entries stay in the project.
        /// </summary>
        public void GenerateWrapperClasses(EnvDTE.Project project)
        {
            // The connection is opened when needed and left open, because GetObjectType,
            // DeriveParameters and GetProcList all run commands on it during the loop.
            if (connection.State != ConnectionState.Open)
                connection.Open();

            CodeDomProvider codeProvider;
            string projRootNamespace;
            // Any exception while reading RootNamespace leaves null rather than stopping; the
            // language switch below then compares that null with NamespaceName or copies it into
            // NamespaceName.
            try
            {
                projRootNamespace = (string)project.Properties.Item("RootNamespace").Value;
            }
            catch
            {
                projRootNamespace = null;
            }

            // Class names already taken in this run. GetClassName appends a number to a repeat, so
            // two types that both case to Address become Address and Address1.
            ArrayList addedClassNames = new ArrayList();
            foreach (DictionaryEntry entry in ObjectTypes)
            {
                ObjectTypeInfo spi = (ObjectTypeInfo)entry.Value;
                // With firstUpper true and the default settings, a type named EMP_ADDRESS gives
                // EmpAddress; GetClassName then makes it unique among this run's classes.
                string className = GetClassName(addedClassNames, GetCase(spi.ItemName, true));
                OracleType overType = null;
                try
                {
                    // The description returned here supplies DbType, Name, SchemaName, TypeName
                    // and the attribute list for every later step.
                    overType = OracleType.GetObjectType(spi.ToString(), connection);
                }
                catch
                {
                    DialogResult res = MessageBox.Show(
                        string.Format("Failed to describe oracle type {0}.\nDo you want to skip it and continue?", spi.ToString()),
                        "dotConnect for Oracle Objects Wizard",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning
                        );
                    if (res == DialogResult.Yes)
                        continue;
                    throw new Exception("Oracle type wrapper class generation failed.");
                }

                // Only object types produce a wrapper; any other DbType leaves the switch and the
                // entry writes nothing.
                switch (overType.DbType)
                {
                    case OracleDbType.Object:
                        switch (Language)
                        {
                            case DotNetLanguage.CSharp:
                                fCaseSensitive = true;
                                codeProvider = new Microsoft.CSharp.CSharpCodeProvider();
                                // For C#, an empty NamespaceName is filled with the project root
                                // namespace, because the C# full name below adds nothing besides
                                // NamespaceName.
                                if (Utils.IsEmpty(NamespaceName))
                                    NamespaceName = projRootNamespace;
                                break;
                            case DotNetLanguage.VBNet:
                                fCaseSensitive = false;
                                codeProvider = new Microsoft.VisualBasic.VBCodeProvider();
                                // A NamespaceName equal to the root namespace is cleared. The full
                                // name built below for this language already starts with
                                // projRootNamespace, so the root would otherwise appear twice.
                                if (NamespaceName == projRootNamespace)
                                    NamespaceName = "";
                                break;
                            case DotNetLanguage.Pascal:
                                fCaseSensitive = false;
                                Type pascalCodeDomProvider = this.generatorOptions.PascalCodeDomProviderType;
                                // When no provider type is configured, the provider is taken
                                // from the Oxygene CodeModel assembly.
                                if (pascalCodeDomProvider == typeof(object)) {
                                    pascalCodeDomProvider = Array.Find(Assembly.Load("RemObjects.Oxygene.CodeModel").GetExportedTypes(), type => type.IsSubclassOf(typeof(CodeDomProvider)));
                                }
                                // Activator.CreateInstance needs a public parameterless
                                // constructor. If no CodeDomProvider subclass was found, the null
                                // type makes this call throw.
                                codeProvider = (CodeDomProvider)Activator.CreateInstance(pascalCodeDomProvider);
                                if (NamespaceName == projRootNamespace)
                                    NamespaceName = "";
                                break;
                            default:
                                // Any other Language ends the run before a file is touched.
                                throw new Exception("Language is not supported.");
                        }

                        // generate turns false only on Cancel. fileExists keeps the loop going
                        // until the path is free, the user agrees to overwrite, or the user
                        // cancels.
                        bool generate = true;
                        bool fileExists;
                        string path;
                        // Each pass rebuilds path and fClassFullName from the current className,
                        // so a name typed in the rename dialog is checked against the disk again.
                        do
                        {
                            switch (Language)
                            {
                                case DotNetLanguage.CSharp:
                                    // Web site projects get the file under App_Code below
                                    // FullPath; other projects get it directly in FullPath, e.g.
                                    // FullPath combined with Person.cs.
                                    if (IsVsWebSite(project))
                                        path = Path.Combine(Path.Combine((string)project.Properties.Item("FullPath").Value, "App_Code"), className + ".cs");
                                    else
                                        path = Path.Combine((string)project.Properties.Item("FullPath").Value, className + ".cs");
                                    // The C# full name is NamespaceName plus the class, e.g.
                                    // Types.Person, or just Person when NamespaceName is empty.
                                    fClassFullName = "";
                                    if (!Utils.IsEmpty(NamespaceName))
                                        fClassFullName += NamespaceName + ".";
                                    fClassFullName += className;
                                    break;
                                case DotNetLanguage.VBNet:
                                    if (IsVsWebSite(project))
                                        path = Path.Combine(Path.Combine((string)project.Properties.Item("FullPath").Value, "App_Code"), className + ".vb");
                                    else
                                        path = Path.Combine((string)project.Properties.Item("FullPath").Value, className + ".vb");
                                    // Here the root namespace leads: root App, NamespaceName Types
                                    // and class Person give App.Types.Person.
                                    fClassFullName = "";
                                    if (!Utils.IsEmpty(projRootNamespace))
                                        fClassFullName = projRootNamespace + ".";
                                    if (!Utils.IsEmpty(NamespaceName))
                                        fClassFullName += NamespaceName + ".";
                                    fClassFullName += className;
                                    break;
                                case DotNetLanguage.Pascal:
                                    // The Pascal provider is created again on each pass, from the
                                    // configured type or the type found in the loaded assembly.
                                    Type pascalCodeDomProvider = this.generatorOptions.PascalCodeDomProviderType;
                                    if (pascalCodeDomProvider == typeof(object)) {
                                        pascalCodeDomProvider = Array.Find(Assembly.Load("RemObjects.Oxygene.CodeModel").GetExportedTypes(), type => type.IsSubclassOf(typeof(CodeDomProvider)));
                                    }
                                    codeProvider = (CodeDomProvider)Activator.CreateInstance(pascalCodeDomProvider);
                                    if (IsVsWebSite(project))
                                        path = Path.Combine(Path.Combine((string)project.Properties.Item("FullPath").Value, "App_Code"), className + ".pas");
                                    else
                                        path = Path.Combine((string)project.Properties.Item("FullPath").Value, className + ".pas");
                                    fClassFullName = "";
                                    if (!Utils.IsEmpty(projRootNamespace))
                                        fClassFullName = projRootNamespace + ".";
                                    if (!Utils.IsEmpty(NamespaceName))
                                        fClassFullName += NamespaceName + ".";
                                    fClassFullName += className;
                                    break;
                                default:
                                    throw new Exception("Language is not supported.");
                            }

                            // File.Exists also returns false for a path it cannot check, and such
                            // a path is then treated as free.
                            fileExists = File.Exists(path);
                            if (fileExists)
                            {
                                DialogResult dr = MessageBox.Show(
                                    string.Format(OracleObjectWizard.constWarningFileExists, Path.GetFileName(path)),
                                    "dotConnect for Oracle",
                                    MessageBoxButtons.YesNoCancel,
                                    MessageBoxIcon.Question);
                                switch (dr)
                                {
                                    // Yes ends the loop, and the existing file is overwritten
                                    // below.
                                    case DialogResult.Yes:
                                        fileExists = false;
                                        break;
                                    case DialogResult.No:
                                        // No asks for another class name. If that dialog is not
                                        // confirmed, className stays the same, so the next pass
                                        // finds the same file and asks again.
                                        using (NameInputDialog namingDlg = new NameInputDialog("OracleObject", project.Name))
                                        {
                                            // Both the editable name and its default start from
                                            // the current name.
                                            namingDlg.ClassName = namingDlg.DefaultName = className;
                                            if (namingDlg.ShowDialog() == DialogResult.OK)
                                                className = namingDlg.ClassName;
                                        }
                                        break;
                                    case DialogResult.Cancel:
                                        // Cancel stops the loop without writing; this type is
                                        // reported as skipped and the run goes on with the next
                                        // entry.
                                        generate = false;
                                        fileExists = false;
                                        break;
                                }
                            }
                        }
                        while (fileExists);

                        if (!generate)
                        {
                            MessageBox.Show(String.Format("Generating class for {0} is skipped.", spi.ToString()));
                        }
                        else
                        {
                            // The generated members are separated by blank lines and indented by
                            // two spaces.
                            CodeGeneratorOptions options = new CodeGeneratorOptions();
                            options.BlankLinesBetweenMembers = true;
                            options.IndentString = "  ";

                            // Creates App_Code, or the project folder, when it is missing;
                            // StreamWriter would otherwise throw for a missing directory.
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            // This constructor creates or truncates the file, which is how the Yes
                            // answer overwrites it.
                            StreamWriter writer = new StreamWriter(path);
                            // The finally block flushes and closes the writer even when code
                            // generation throws, so the file handle is released; whatever was
                            // written before the failure stays on disk.
                            try
                            {
                                codeProvider.GenerateCodeFromCompileUnit(CreateWrapperClass(overType, spi, className), writer, options);
                            }
                            finally
                            {
                                writer.Flush();
                                writer.Close();
                            }
                            // The file is added to the project and opened only after it has been
                            // fully written.
                            AddWrapperClassFileToProject(project, path);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Makes className unique within classNames and records the result there. Numbers are
        /// appended to the original name, not stacked: with Person and Person1 taken, Person gives
        /// Person2. The comparison ignores case unless fCaseSensitive is set, so in VB.NET and
        /// Pascal PERSON clashes with Person.
        /// </summary>
        private string GetClassName(ArrayList classNames, string className)
        {
            string result = className;
            int i = 1;
            while (true)
            {
                bool alreadyUsed = false;
                for (int k = 0; k < classNames.Count; k++)
                {
                    if (string.Compare((string)classNames[k], result, !fCaseSensitive) == 0)
                    {
                        alreadyUsed = true;
                        break;
                    }
                }
                if (!alreadyUsed)
                {
                    classNames.Add(result);
                    return result;
                }
                // i starts at 1, so the first retry is className1.
                result = className + (i++).ToString();
            }
        }

        /// <summary>
        /// Compares project.Kind with a fixed GUID string, ignoring case with the invariant
        /// culture. Callers use the result to place files under App_Code.
        /// </summary>
        internal bool IsVsWebSite(EnvDTE.Project project)
        {
            return string.Compare(project.Kind, "{E24C65DC-7377-472b-9ABA-BC803B73C61A}", true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Adds the written file to the project and opens it in an editor window. A web site
        /// project gets the file inside its App_Code folder. Any other project gets the file at its
        /// top level, plus references to the two libraries the generated code uses.
        /// </summary>
        internal void AddWrapperClassFileToProject(EnvDTE.Project project, string path)
        {
            EnvDTE.ProjectItem projItem;
            if (IsVsWebSite(project))
            {
                // The web site object model is reached through project.Object. A project whose
                // Kind matched but whose Object is not an IWebSiteProject is rejected with
                // ApplicationException.
                IWebSiteProject website = project.Object as IWebSiteProject;
                if (website == null)
                    throw new ApplicationException("Expected project to be a VsWebSite.");
                EnvDTE.ProjectItem appCodeFolder = null;
                // EnvDTE collections are indexed from 1, hence the loop bounds. Only top-level
                // items are searched for App_Code, and the name comparison ignores case.
                for (int i = 1; i <= website.ProjectItems.Count; i++)
                {
                    IWebSiteItem item = website.ProjectItems.Item(i);
                    if (string.Compare(item.ProjectItem.Name, "App_Code", true) == 0)
                    {
                        appCodeFolder = item.ProjectItem;
                        break;
                    }
                }
                if (appCodeFolder == null)
                    appCodeFolder = website.ProjectItems.AddFolder("App_Code");
                // Adding through the folder's Collection places the item inside App_Code rather
                // than at the top level.
                projItem = appCodeFolder.Collection.AddFromFile(path);
            }
            else
            {
                // The generated classes use types from Devart.Data and Devart.Data.Oracle, so both
                // assemblies are referenced along with the file.
                projItem = project.ProjectItems.AddFromFile(path);
                ((VSLangProj.VSProject)project.Object).References.Add("Devart.Data");
                ((VSLangProj.VSProject)project.Object).References.Add("Devart.Data.Oracle");
            }
            // Opens the new item with a fixed view-kind GUID and brings its window to the front.
            projItem.Open("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}").Activate();
        }
        /// <summary>
        /// The unit lists the assemblies the generated class depends on and holds a single
        /// namespace that contains the class.
        /// </summary>
        private CodeCompileUnit CreateWrapperClass(OracleType overType, ObjectTypeInfo spi, string className)
        {
            CodeCompileUnit ccu = new CodeCompileUnit();
            ccu.ReferencedAssemblies.Add("System");
            ccu.ReferencedAssemblies.Add("Devart.Data");
            ccu.ReferencedAssemblies.Add("Devart.Data.Oracle");
            ccu.Namespaces.Add(CreateNamespace(overType, spi, className));
            return ccu;
        }
        private CodeNamespace CreateNamespace(OracleType overType, ObjectTypeInfo spi, string className)
        {
            CodeNamespace ns = new CodeNamespace();
            // namespaceName may be empty, as it is after the VB.NET or Pascal clearing; the
            // provider then writes the class without a namespace block.
            ns.Name = namespaceName;
            ns.Imports.Add(new CodeNamespaceImport("System"));
            ns.Imports.Add(new CodeNamespaceImport("System.Data"));
            ns.Imports.Add(new CodeNamespaceImport("Devart.Data.Oracle"));
            ns.Types.Add(CreateClass(overType, spi, className));
            return ns;
        }
        /// <summary>
        /// Member order in the class is: parameterless constructor, constructor from OracleObject,
        /// one method per member routine, FromOracleObject, ToOracleObject, the null flag with
        /// IsNull, then a field and property per used attribute. The conversion members are built
        /// before the fields exist, so they get field names from GetFieldName.
        /// </summary>
        private CodeTypeDeclaration CreateClass(OracleType overType, ObjectTypeInfo spi, string className)
        {
            CodeTypeDeclaration cr = new CodeTypeDeclaration();
            cr.IsClass = true;
            cr.Name = className;

            // The interface is implemented through the FromOracleObject and ToOracleObject methods
            // added below, whose ImplementationTypes name ICustomOracleObject.
            cr.BaseTypes.Add(typeof(ICustomOracleObject));
            cr.Members.Add(CreateDefaultConstructor());
            cr.Members.Add(CreateConstructor(overType, spi, className));
            CreateFieldsAndProperties(cr.Members, overType, spi, className);
            cr.Members.Add(CreateFromOracleObjectMethod(overType, spi, className));
            cr.Members.Add(CreateToOracleObjectMethod(overType, spi, className));
            string fieldName;
            // In C# the flag isNull differs from the property IsNull by case alone. In VB.NET and
            // Pascal, which compare names without case, the flag takes the m prefix instead.
            if (fCaseSensitive)
                fieldName = "isNull";
            else
                fieldName = "mIsNull";
            cr.Members.Add(new CodeMemberField(typeof(bool), fieldName));
            CodeMemberProperty property = new CodeMemberProperty();
            property.Name = "IsNull";
            property.Type = new CodeTypeReference(typeof(bool));
            // Final together with Public makes the generated property public and non-virtual.
            property.Attributes = MemberAttributes.Final | MemberAttributes.Public;
            property.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName)));
            property.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName), new CodePropertySetValueReferenceExpression()));
            cr.Members.Add(property);

            // Separate lists keep properties and fields unique among themselves. The numbering
            // covers every attribute, used or not, and GetFieldName relies on that.
            ArrayList fieldNames = new ArrayList();
            ArrayList propertyNames = new ArrayList();
            for (int i = 0; i < overType.Attributes.Count; i++)
            {
                OracleAttribute attribute = overType.Attributes[i];
                // Under Capitalized with underscores removed, EMP_NAME gives the property EmpName;
                // the field is empName in C# and mEmpName in VB.NET and Pascal.
                string name = GetCase(attribute.Name, true);
                fieldName = GetCase(attribute.Name, !fCaseSensitive);
                // The m prefix is added wherever field and property could collide: in a
                // case-insensitive language, or when the casing mode ignores firstUpper, as
                // Uppercase turns both names into EMPNAME.
                if (!fCaseSensitive || this.nameCase != NameCase.Capitalized)
                    fieldName = "m" + fieldName;

                if (name == string.Empty || fieldName == string.Empty) //This can happen only for CamelCase.
                {
                    name = "Property";
                    fieldName = "field";
                }
                else
                {
                    // A member may not share the name of its class, so an attribute cased to the
                    // class name becomes, e.g., PersonProperty with the field PersonField.
                    if (name == className)
                        name += "Property";
                    if (fieldName == className)
                        fieldName += "Field";
                }

                // For example, attributes A_B and AB both case to AB, so the second becomes AB1,
                // and its field becomes ab1 in C#.
                name = GetClassName(propertyNames, name);
                fieldName = GetClassName(fieldNames, fieldName);

                // Only attributes selected in spi get a field and property, although names were
                // reserved above for every attribute.
                if (IsUsed(spi, attribute))
                {
                    cr.Members.Add(CreateField(fieldName, attribute));
                    cr.Members.Add(CreateProperty(name, fieldName, attribute));
                }
            }
            return cr;
        }

        /// <summary>
        /// The name CreateClass gives the field of the attribute at index: the same fallback for a
        /// name that produces nothing, the same suffix for the class name, and the same numbering
        /// over every attribute before it, used or not.
        /// </summary>
        private string GetFieldName(OracleType overType, int index, string className)
        {
            ArrayList fieldNames = new ArrayList();
            string fieldName = null;
            // The naming loop is replayed from the first attribute, because a field's number
            // depends on every earlier name. With attributes NAME and NAME_ and underscores
            // removed, index 1 gives name1 in C#.
            for (int i = 0; i <= index; i++)
            {
                string name = overType.Attributes[i].Name;
                fieldName = GetCase(name, !fCaseSensitive);
                if (!fCaseSensitive || this.nameCase != NameCase.Capitalized)
                    fieldName = "m" + fieldName;
                // The test on GetCase(name, true) mirrors CreateClass's empty property-name check,
                // which also switches the field to the fallback.
                if (GetCase(name, true) == string.Empty || fieldName == string.Empty)
                    fieldName = "field";
                else if (fieldName == className)
                    fieldName += "Field";
                fieldName = GetClassName(fieldNames, fieldName);
            }
            return fieldName;
        }

        /// <summary>
        /// The field is left with CodeDom's default private access. Its type matches
        /// CreateProperty's: a wrapper class when the attribute's object type is in ObjectTypes,
        /// otherwise the type mapped by GetTypeForValue.
        /// </summary>
        private CodeMemberField CreateField(string fieldName, OracleAttribute attribute)
        {
            // Create a new field member
            CodeMemberField field = new CodeMemberField();
            // Set the name and type for the field
            field.Name = fieldName;
            field.Type = CreateCodeTypeReference(attribute.DbType, attribute.ObjectType, UseNullableTypes, false);
            return field;
        }

        /// <summary>
        /// Generates a plain get/set over the field. UserData keeps the Oracle attribute name and
        /// the mapped value type for CodeDom consumers; the provider does not write UserData into
        /// the source.
        /// </summary>
        private CodeMemberProperty CreateProperty(string propertyName, string fieldName, OracleAttribute attribute)
        {
            CodeMemberProperty property = new CodeMemberProperty();
            property.Name = propertyName;
            property.Type = CreateCodeTypeReference(attribute.DbType, attribute.ObjectType, UseNullableTypes, false);
            property.Attributes = MemberAttributes.Final | MemberAttributes.Public;
            property.UserData.Add("OriginalName", attribute.Name);
            property.UserData.Add("OriginalType", GetTypeForValue(attribute.DbType, UseNullableTypes, false));
            property.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName)));
            property.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName), new CodePropertySetValueReferenceExpression()));
            return property;
        }

        /// <summary>
        /// A selected object type maps to its wrapper, named by the same GetCase call
        /// GenerateWrapperClasses starts from. The SortedList indexer gives null for a missing key,
        /// so an unselected object type falls through to GetTypeForValue, as do scalars.
        /// </summary>
        private CodeTypeReference CreateCodeTypeReference(OracleDbType oracleDbType, OracleType objectType, bool useNullable, bool isArray)
        {
            if (objectType != null)
            {
                ObjectTypeInfo item = (ObjectTypeInfo)ObjectTypes[objectType.Name];
                if (item != null)
                    return new CodeTypeReference(GetCase(item.ItemName, true));
            }
            return new CodeTypeReference(GetTypeForValue(oracleDbType, useNullable, isArray));
        }

        /// <summary>
        /// Generates FromOracleObject, which fills the wrapper's fields from a NativeOracleObject.
        /// Each used attribute is read by its Oracle name and then set to a default on DBNull,
        /// converted, cast, or rebuilt as a nested object.
        /// </summary>
        private CodeMemberMethod CreateFromOracleObjectMethod(OracleType overType, ObjectTypeInfo spi, string className)
        {
            CodeMemberMethod cr = new CodeMemberMethod();
            cr.ImplementationTypes.Add(new CodeTypeReference("ICustomOracleObject"));
            cr.Name = "FromOracleObject";
            cr.Attributes = MemberAttributes.Final | MemberAttributes.Public;

            CodeParameterDeclarationExpression param = new CodeParameterDeclarationExpression(typeof(NativeOracleObject), "oraObject");
            param.Direction = FieldDirection.In;
            cr.Parameters.Add(param);

            string fieldName;
            if (fCaseSensitive)
                fieldName = "isNull";
            else
                fieldName = "mIsNull";
            // The generated code first copies oraObject.IsNull into the flag and returns when it
            // is set, leaving every field as it was.
            cr.Statements.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression("oraObject"), "IsNull")));

            cr.Statements.Add(
                new CodeConditionStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                new CodeMethodReturnStatement()));

            // The object local attributeValue is declared only when the type has attributes, since
            // only the per-attribute statements use it.
            if (overType.Attributes.Count > 0)
                cr.Statements.Add(new CodeVariableDeclarationStatement(new CodeTypeReference(typeof(object)), "attributeValue"));
            for (int i = 0; i < overType.Attributes.Count; i++)
            {
                OracleAttribute attribute = overType.Attributes[i];
                if (IsUsed(spi, attribute))
                {
                    // The field is named as CreateClass names it, or the generated statements
                    // will refer to fields that do not exist.
                    fieldName = GetFieldName(overType, i, className);

                    // The indexer is given the Oracle attribute name as stored, e.g.
                    // oraObject["EMP_NAME"], not the member name of the class.
                    cr.Statements.Add(new CodeAssignStatement(
                        new CodeVariableReferenceExpression("attributeValue"),
                        new CodeIndexerExpression(
                        new CodeArgumentReferenceExpression("oraObject"), new CodePrimitiveExpression(attribute.Name))));

                    // DBNull becomes the default from GetDefaultMethodValue: decimal.Zero for a
                    // non-nullable NUMBER, or null for a nullable NUMBER or an object.
                    CodeConditionStatement ifStatement = new CodeConditionStatement(
                        new CodeBinaryOperatorExpression(
                        new CodeVariableReferenceExpression("attributeValue"),
                        CodeBinaryOperatorType.IdentityEquality,
                        new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value")),
                        new CodeAssignStatement(
                        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName), GetDefaultMethodValue(GetTypeForValue(attribute.DbType, UseNullableTypes, false))));

                    cr.Statements.Add(ifStatement);
                    CodeStatementCollection cse = ifStatement.FalseStatements;
                    // Scalars, and REF and XML attributes even when they carry an object type, are
                    // converted or cast; every other object-typed attribute is rebuilt as a nested
                    // object below.
                    if ((attribute.ObjectType == null)
                        || (attribute.DbType == OracleDbType.Ref)
                        || (attribute.DbType == OracleDbType.Xml))
                    {
                        Type type = GetTypeForValue(attribute.DbType, UseNullableTypes, false);
                        // A cast from object unboxes only the exact boxed type, so int, long and
                        // decimal fields go through Convert, which accepts any convertible number.
                        // Other types, such as string or byte[], are cast.
                        string toValueMethod = GetToValueMethod(type);
                        CodeVariableReferenceExpression leftExpr = new CodeVariableReferenceExpression("attributeValue");
                        CodeExpression rightExpr;
                        if (!string.IsNullOrEmpty(toValueMethod))
                        {
                            rightExpr = new CodeMethodInvokeExpression(null, toValueMethod, leftExpr);
                        }
                        else
                        {
                            rightExpr = new CodeCastExpression(type, leftExpr);
                        }
                        cse.Add(new CodeAssignStatement(
                            new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                            rightExpr));
                    }
                    else
                    {
                        // When the nested type has a wrapper in ObjectTypes, typeName is that
                        // class name; otherwise it stays empty and a library type is created
                        // instead.
                        ObjectTypeInfo item = (ObjectTypeInfo)ObjectTypes[attribute.ObjectType.Name];
                        string typeName = "";
                        if (item != null)
                            typeName = GetCase(item.ItemName, true);

                        string simpleTypeName;
                        string nativeTypeName;
                        string interfaceTypeName;
                        string interfaceMethodName;

                        // Arrays and tables share the native array type and ICustomOracleArray;
                        // every other nested type is handled as an object.
                        switch (attribute.DbType)
                        {
                            case OracleDbType.Array:
                                simpleTypeName = "OracleArray";
                                nativeTypeName = "NativeOracleArray";
                                interfaceTypeName = "ICustomOracleArray";
                                interfaceMethodName = "FromOracleArray";
                                break;
                            case OracleDbType.Table:
                                simpleTypeName = "OracleTable";
                                nativeTypeName = "NativeOracleArray";
                                interfaceTypeName = "ICustomOracleArray";
                                interfaceMethodName = "FromOracleArray";
                                break;
                            default:
                                simpleTypeName = "OracleObject";
                                nativeTypeName = "NativeOracleObject";
                                interfaceTypeName = "ICustomOracleObject";
                                interfaceMethodName = "FromOracleObject";
                                break;
                        }

                        // Without a wrapper, the generated code builds an OracleArray, OracleTable
                        // or OracleObject from the native value's ObjectType and fills it through
                        // the interface cast.
                        if (typeName == "")
                        {
                            cse.Add(new CodeAssignStatement(
                                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                                new CodeObjectCreateExpression(
                                simpleTypeName,
                                new CodePropertyReferenceExpression(new CodeCastExpression(nativeTypeName, new CodeVariableReferenceExpression("attributeValue")), "ObjectType"))));
                            cse.Add(new CodeMethodInvokeExpression(
                                new CodeMethodReferenceExpression(
                                new CodeCastExpression(interfaceTypeName, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName)),
                                interfaceMethodName),
                                new CodeCastExpression(nativeTypeName, new CodeVariableReferenceExpression("attributeValue"))));
                        }
                        else
                        {
                            // With a wrapper, the generated code creates it through the
                            // parameterless constructor from CreateDefaultConstructor and fills it
                            // through the interface method chosen above.
                            cse.Add(new CodeAssignStatement(
                                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                                new CodeObjectCreateExpression(typeName)));
                            cse.Add(new CodeMethodInvokeExpression(
                                new CodeMethodReferenceExpression(
                                new CodeCastExpression(interfaceTypeName, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName)),
                                interfaceMethodName),
                                new CodeCastExpression(nativeTypeName, new CodeVariableReferenceExpression("attributeValue"))));
                        }
                    }
                }
            }
            return cr;
        }

        /// <summary>
        /// Generates ToOracleObject, the reverse of FromOracleObject. It creates a
        /// NativeOracleObject of this type on the given connection, stores each used field under
        /// its Oracle attribute name, and returns the object.
        /// </summary>
        private CodeMemberMethod CreateToOracleObjectMethod(OracleType overType, ObjectTypeInfo spi, string className)
        {
            CodeMemberMethod cr = new CodeMemberMethod();
            cr.ImplementationTypes.Add(new CodeTypeReference("ICustomOracleObject"));
            cr.Name = "ToOracleObject";
            cr.ReturnType = new CodeTypeReference(typeof(NativeOracleObject));
            cr.Attributes = MemberAttributes.Final | MemberAttributes.Public;

            CodeParameterDeclarationExpression param = new CodeParameterDeclarationExpression(typeof(OracleConnection), "connection");
            param.Direction = FieldDirection.In;
            cr.Parameters.Add(param);

            // The native object is created from overType.Name, so the type name is fixed in the
            // generated code.
            cr.Statements.Add(new CodeVariableDeclarationStatement("NativeOracleObject", "oracleObjectOci"));
            cr.Statements.Add(new CodeAssignStatement(
                new CodeVariableReferenceExpression("oracleObjectOci"),
                new CodeObjectCreateExpression("NativeOracleObject",
                    new CodePrimitiveExpression(overType.Name),
                    new CodeArgumentReferenceExpression("connection"))));

            string fieldName;
            if (fCaseSensitive)
                fieldName = "isNull";
            else
                fieldName = "mIsNull";

            // When the null flag is set, the new native object is returned without any attribute
            // being assigned.
            cr.Statements.Add(
                new CodeConditionStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                new CodeMethodReturnStatement(new CodeVariableReferenceExpression("oracleObjectOci"))));

            for (int i = 0; i < overType.Attributes.Count; i++)
            {
                OracleAttribute attribute = overType.Attributes[i];
                if (IsUsed(spi, attribute))
                {
                    fieldName = GetFieldName(overType, i, className);

                    Type type = GetTypeForValue(attribute.DbType, UseNullableTypes, false);

                    if ((attribute.ObjectType == null)
                        || (attribute.DbType == OracleDbType.Ref)
                        || (attribute.DbType == OracleDbType.Xml)
                        )
                    {
                        // Scalars, REF and XML values go straight from the field into the indexer.
                        cr.Statements.Add(new CodeAssignStatement(
                            new CodeIndexerExpression(
                            new CodeVariableReferenceExpression("oracleObjectOci"),
                            new CodePrimitiveExpression(attribute.Name)),
                            new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName)));

                    }
                    else
                    {
                        string interfaceTypeName;
                        string interfaceMethodName;

                        switch (attribute.DbType)
                        {
                            case OracleDbType.Array:
                                interfaceTypeName = "ICustomOracleArray";
                                interfaceMethodName = "ToOracleArray";
                                break;
                            case OracleDbType.Table:
                                interfaceTypeName = "ICustomOracleArray";
                                interfaceMethodName = "ToOracleArray";
                                break;
                            default:
                                interfaceTypeName = "ICustomOracleObject";
                                interfaceMethodName = "ToOracleObject";
                                break;
                        }


                        // A nested field stores null when it is null. Otherwise it stores the
                        // native value produced by the field's own ToOracleObject or ToOracleArray
                        // on the same connection.
                        cr.Statements.Add(new CodeConditionStatement(
                            new CodeBinaryOperatorExpression(
                            new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                            CodeBinaryOperatorType.IdentityEquality,
                            new CodePrimitiveExpression(null)),
                            new CodeStatement[] {
                            new CodeAssignStatement(
                            new CodeIndexerExpression(
                            new CodeVariableReferenceExpression("oracleObjectOci"),
                            new CodePrimitiveExpression(attribute.Name)),
                            new CodePrimitiveExpression(null)) },
                            new CodeStatement[] {
                            new CodeAssignStatement(
                            new CodeIndexerExpression(
                            new CodeVariableReferenceExpression("oracleObjectOci"),
                            new CodePrimitiveExpression(attribute.Name)),
                            new CodeMethodInvokeExpression(
                            new CodeMethodReferenceExpression(
                            new CodeCastExpression(interfaceTypeName, new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName)),
                            interfaceMethodName),
                            new CodeArgumentReferenceExpression("connection"))) }));
                    }
                }
            }
            cr.Statements.Add(new CodeMethodReturnStatement(new CodeVariableReferenceExpression("oracleObjectOci")));
            return cr;
        }


        /// <summary>
        /// Generated FromOracleObject code in other wrappers creates this class with new before
        /// filling it, which needs this constructor.
        /// </summary>
        private CodeConstructor CreateDefaultConstructor()
        {
            CodeConstructor cc = new CodeConstructor();
            cc.Attributes = MemberAttributes.Public;
            return cc;
        }
        /// <summary>
        /// Generates a constructor that copies from an OracleObject. Its statements follow
        /// FromOracleObject, except that nested values are cloned or wrapped instead of being
        /// rebuilt from native form.
        /// </summary>
        private CodeConstructor CreateConstructor(OracleType overType, ObjectTypeInfo spi, string className)
        {
            CodeConstructor cc = new CodeConstructor();
            cc.Attributes = MemberAttributes.Public;

            CodeParameterDeclarationExpression param = new CodeParameterDeclarationExpression(typeof(OracleObject), "oraObject");
            param.Direction = FieldDirection.In;
            cc.Parameters.Add(param);

            string fieldName;
            if (fCaseSensitive)
                fieldName = "isNull";
            else
                fieldName = "mIsNull";
            // As in FromOracleObject, a null source sets the flag and returns before any field is
            // assigned.
            cc.Statements.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression("oraObject"), "IsNull")));

            cc.Statements.Add(
                new CodeConditionStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                new CodeMethodReturnStatement()));

            if (overType.Attributes.Count > 0)
                cc.Statements.Add(new CodeVariableDeclarationStatement(new CodeTypeReference(typeof(object)), "attributeValue"));
            for (int i = 0; i < overType.Attributes.Count; i++)
            {
                OracleAttribute attribute = overType.Attributes[i];
                if (IsUsed(spi, attribute))
                {
                    fieldName = GetFieldName(overType, i, className);

                    cc.Statements.Add(new CodeAssignStatement(
                        new CodeVariableReferenceExpression("attributeValue"),
                        new CodeIndexerExpression(
                        new CodeArgumentReferenceExpression("oraObject"), new CodePrimitiveExpression(attribute.Name))));

                    CodeConditionStatement ifStatement = new CodeConditionStatement(
                        new CodeBinaryOperatorExpression(
                        new CodeVariableReferenceExpression("attributeValue"),
                        CodeBinaryOperatorType.IdentityEquality,
                        new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value")),
                        new CodeAssignStatement(
                        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName), GetDefaultMethodValue(GetTypeForValue(attribute.DbType, UseNullableTypes, false))));

                    cc.Statements.Add(ifStatement);
                    CodeStatementCollection cse = ifStatement.FalseStatements;
                    if ((attribute.ObjectType == null)
                        || (attribute.DbType == OracleDbType.Ref)
                        || (attribute.DbType == OracleDbType.Xml))
                    {
                        // Scalars use the same Convert-or-cast rule as FromOracleObject.
                        Type type = GetTypeForValue(attribute.DbType, UseNullableTypes, false);
                        string toValueMethod = GetToValueMethod(type);
                        CodeVariableReferenceExpression leftExpr = new CodeVariableReferenceExpression("attributeValue");
                        CodeExpression rightExpr;
                        if (!string.IsNullOrEmpty(toValueMethod))
                        {
                            rightExpr = new CodeMethodInvokeExpression(null, toValueMethod, leftExpr);
                        }
                        else
                        {
                            rightExpr = new CodeCastExpression(type, leftExpr);
                        }
                        cse.Add(new CodeAssignStatement(
                            new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                            rightExpr));
                    }
                    else
                    {
                        ObjectTypeInfo item = (ObjectTypeInfo)ObjectTypes[attribute.ObjectType.Name];
                        string typeName = "";
                        if (item != null)
                            typeName = GetCase(item.ItemName, true);

                        string simpleTypeName;
                        switch (attribute.DbType)
                        {
                            case OracleDbType.Array:
                                simpleTypeName = "OracleArray";
                                break;
                            case OracleDbType.Table:
                                simpleTypeName = "OracleTable";
                                break;
                            default:
                                simpleTypeName = "OracleObject";
                                break;
                        }

                        // A nested value without a wrapper is cloned, so the new instance does not
                        // share the OracleObject, OracleArray or OracleTable held by oraObject;
                        // the clone is cast back to the same type.
                        if (typeName == "")
                        {
                            cse.Add(new CodeAssignStatement(
                                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                                new CodeCastExpression(simpleTypeName,
                                new CodeMethodInvokeExpression(
                                new CodeCastExpression(simpleTypeName, new CodeVariableReferenceExpression("attributeValue")), "Clone"))));
                        }
                        else
                        {
                            // A nested value with a wrapper is passed to that wrapper's
                            // OracleObject constructor, which this method generates for that class
                            // too.
                            cse.Add(new CodeAssignStatement(
                                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
                                new CodeObjectCreateExpression(typeName, new CodeCastExpression(simpleTypeName, new CodeVariableReferenceExpression("attributeValue")))));
                        }
                    }
                }
            }
            return cc;
        }

        /// <summary>
        /// Despite its name, adds one method per member routine listed by GetProcList. A single
        /// OracleCommand is reused: its text becomes TYPE.ROUTINE and DeriveParameters refills its
        /// parameters, which CreateMethod reads before the next iteration replaces them.
        /// </summary>
        private void CreateFieldsAndProperties(CodeTypeMemberCollection members, OracleType overType, ObjectTypeInfo spi, string className)
        {
            string[] procList = GetProcList(overType);
            // j counts routines whose name cases to nothing; they become Method1, Method2 and so
            // on.
            int j = 0;
            OracleCommand cmd = new OracleCommand(string.Empty, connection);
            cmd.CommandType = CommandType.StoredProcedure;
            ArrayList addedNames = new ArrayList();
            for (int i = 0; i < procList.Length; i++)
            {

                // procName comes from the list entry, including any overload suffix. It is both
                // the command target and the name the generated call passes to ExecuteMethod.
                string procName = OracleUtils.QuoteIfNeed(procList[i]);
                cmd.CommandText = overType.Name + "." + procName;
                try
                {
                    // Clearing first keeps the previous routine's parameters from mixing with the
                    // newly derived ones.
                    cmd.Parameters.Clear();
                    OracleCommandBuilder.DeriveParameters(cmd);
                }
                catch
                {
                    DialogResult res = MessageBox.Show(
                        string.Format("Failed to describe stored procedure {0}.\nDo you want to skip it and continue?", cmd.CommandText),
                        "dotConnect for Oracle Objects Wizard",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning
                        );
                    // Yes skips this routine; No throws, which ends this class and the whole run.
                    if (res == DialogResult.Yes)
                        continue;
                    throw new Exception("Object wrapper class generation failed.");
                }

                // GetCase stops at ':', so CALC:1 and CALC:2 both give Calc before numbering.
                string methodName = GetCase(procList[i], true);
                if (methodName == string.Empty)
                {
                    j++;
                    methodName = "Method" + j;
                }
                else if (methodName == className)
                {
                    // A routine cased to the class name gets a Method suffix, since a member may
                    // not share the class name.
                    methodName += "Method";
                }
                // Member names are compared case-insensitively in VB.NET and Oxygene. A duplicate
                // gets a numeric suffix, so two overloads of CALC become Calc and Calc1.
                methodName = GetClassName(addedNames, methodName, !fCaseSensitive);
                members.Add(CreateMethod(methodName, procName, cmd, overType));
            }
        }

        /// <summary>
        /// Generates one wrapper method whose signature follows the derived parameters: connection
        /// first, then each parameter other than SELF and the return value, plus a return type when
        /// the routine returns a value. The body builds an OracleParameterCollection, calls
        /// OracleObject.ExecuteMethod on this object, copies ref and out values back to the
        /// arguments, and returns the converted result.
        /// </summary>
        private CodeMemberMethod CreateMethod(string methodName, string name, OracleCommand cmd, OracleType overType)
        {
            CodeMemberMethod method = new CodeMemberMethod();
            method.Name = methodName;
            method.Attributes = MemberAttributes.Final | MemberAttributes.Public;

            int c = 0;
            OracleParameter returnValue = null;
            // The first ReturnValue parameter, if any, gives the return type and the Result
            // read-back at the end.
            foreach (OracleParameter param in cmd.Parameters)
            {
                if (param.Direction == ParameterDirection.ReturnValue)
                {
                    returnValue = param;
                    break;
                }
            }

            if (returnValue != null)
                method.ReturnType = CreateCodeTypeReferenceForParam(returnValue, connection, UseNullableTypes);

            string paramName;
            // connection is always the first method parameter, which is why the index loops below
            // start at 1.
            CodeParameterDeclarationExpression newParam = new CodeParameterDeclarationExpression("OracleConnection", "connection");
            method.Parameters.Add(newParam);

            foreach (OracleParameter param in cmd.Parameters)
            {
                if (param.Direction != ParameterDirection.ReturnValue && param.ParameterName != "SELF")
                {
                    // c counts the signature parameters, so an unnamed second parameter becomes
                    // param2.
                    c++;
                    // firstUpper false gives camel-style names: under Capitalized, P_EMP_ID
                    // becomes pEmpId.
                    paramName = GetCase(param.ParameterName, false);
                    if (paramName == string.Empty)
                        paramName = "param" + c;
                    newParam = new CodeParameterDeclarationExpression(CreateCodeTypeReferenceForParam(param, connection, UseNullableTypes), paramName);

                    // OriginalName and OriginalType are read back after the call, to look up the
                    // output value and to pick its default.
                    newParam.UserData.Add("OriginalName", param.ParameterName);
                    newParam.UserData.Add("OriginalType", GetTypeForValue(param.OracleDbType, UseNullableTypes, param.ArrayLength > 0));
                    // Input maps to In and InputOutput to Ref; anything else that reaches this
                    // point, such as Output, maps to Out.
                    if (param.Direction == ParameterDirection.Input)
                        newParam.Direction = FieldDirection.In;
                    else if (param.Direction == ParameterDirection.InputOutput)
                        newParam.Direction = FieldDirection.Ref;
                    else
                        newParam.Direction = FieldDirection.Out;
                    method.Parameters.Add(newParam);
                }
            }

            // Picks a local name that no argument uses, ignoring case. With arguments parameter
            // and parameter1, the first pass moves through parameter1 to parameter2, and a second
            // pass finds no clash.
            string fieldName = "parameter";
            c = 0;
            bool repeat;
            do
            {
                repeat = false;
                foreach (CodeParameterDeclarationExpression param in method.Parameters)
                {
                    if (string.Compare(param.Name, fieldName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        repeat = true;
                        c++;
                        fieldName = "parameter" + c;
                    }
                }
            }
            while (repeat);

            // Same search for the collection local, so a routine argument named parameters cannot
            // clash with it.
            string parametersName = "parameters";
            c = 0;
            do
            {
                repeat = false;
                foreach (CodeParameterDeclarationExpression param in method.Parameters)
                {
                    if (string.Compare(param.Name, parametersName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        repeat = true;
                        c++;
                        parametersName = "parameters" + c;
                    }
                }
            }
            while (repeat);

            // Only when there is something besides the implicit SELF parameter (a member of the
            // signature or a return value; a static member has no SELF) is a parameter collection
            // built and passed to ExecuteMethod as a fifth argument.
            bool hasParameters = method.Parameters.Count > 1 || returnValue != null;
            if (hasParameters)
            {
                // The generated body declares the collection and one OracleParameter variable that
                // is reused for each parameter.
                method.Statements.Add(new CodeVariableDeclarationStatement("OracleParameterCollection", parametersName,
                    new CodeObjectCreateExpression(typeof(OracleParameterCollection))));
                method.Statements.Add(new CodeVariableDeclarationStatement("OracleParameter", fieldName));
                // i walks method.Parameters in step with this loop. Both skip SELF, and i advances
                // only for non-return parameters, which were added to the signature in the same
                // order, so method.Parameters[i] is the argument for param.
                int i = 1;
                foreach (OracleParameter param in cmd.Parameters)
                {
                    if (param.ParameterName == "SELF")
                        continue;
                    // Each parameter is created with its upper-cased Oracle name and the enum
                    // member of the same name, e.g. new OracleParameter("P_ID",
                    // OracleDbType.Number).
                    string paramType = param.OracleDbType.ToString();
                    CodeAssignStatement instanceStmt = new CodeAssignStatement(
                        new CodeVariableReferenceExpression(fieldName),
                        new CodeObjectCreateExpression("OracleParameter",
                        new CodePrimitiveExpression(param.ParameterName.ToUpper(CultureInfo.InvariantCulture)),
                        new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(OracleDbType)), paramType)));
                    method.Statements.Add(instanceStmt);

                    string paramDirection = param.Direction.ToString();
                    instanceStmt = new CodeAssignStatement(
                        new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "Direction"),
                        new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(ParameterDirection)), paramDirection));
                    method.Statements.Add(instanceStmt);
                    // Size is never written for NUMBER, and a zero Size, Precision or Scale is
                    // left out.
                    if ((param.Size != 0) && (param.OracleDbType != OracleDbType.Number))
                    {
                        instanceStmt = new CodeAssignStatement(
                            new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "Size"),
                            new CodePrimitiveExpression(param.Size));
                        method.Statements.Add(instanceStmt);
                    }
                    if (param.Precision != 0)
                    {
                        instanceStmt = new CodeAssignStatement(
                            new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "Precision"),
                            new CodePrimitiveExpression(param.Precision));
                        method.Statements.Add(instanceStmt);
                    }
                    if (param.Scale != 0)
                    {
                        instanceStmt = new CodeAssignStatement(
                            new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "Scale"),
                            new CodePrimitiveExpression(param.Scale));
                        method.Statements.Add(instanceStmt);
                    }
                    if (param.ObjectTypeName != null)
                    {
                        instanceStmt = new CodeAssignStatement(
                            new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "ObjectTypeName"),
                            new CodePrimitiveExpression(param.ObjectTypeName));
                        method.Statements.Add(instanceStmt);
                    }
                    // IsNullable is written only when true, leaving the generated parameter's own
                    // default otherwise.
                    if (param.IsNullable)
                    {
                        instanceStmt = new CodeAssignStatement(
                            new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "IsNullable"),
                            new CodePrimitiveExpression(param.IsNullable));
                        method.Statements.Add(instanceStmt);
                    }
                    if (param.SourceColumn != "")
                    {
                        instanceStmt = new CodeAssignStatement(
                            new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "SourceColumn"),
                            new CodePrimitiveExpression(param.SourceColumn));
                        method.Statements.Add(instanceStmt);
                    }
                    if (param.Direction != ParameterDirection.ReturnValue)
                    {
                        // Output parameters get no input value; only Input and InputOutput
                        // arguments are copied in.
                        if (param.Direction != ParameterDirection.Output)
                        {
                            paramName = method.Parameters[i].Name;
                            // With nullable types, a value-type argument such as int? is tested:
                            // HasValue assigns its value, otherwise DBNull.Value. Strings, byte
                            // arrays, array-bound parameters and library types are assigned
                            // directly.
                            if (UseNullableTypes && GetTypeForValue(param.OracleDbType, false, param.ArrayLength > 0).IsValueType)
                            {
                                CodeExpression inCondition = new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression(paramName), "HasValue");
                                CodeExpression inLeft = new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "Value");
                                CodeConditionStatement inIf = new CodeConditionStatement();
                                inIf.Condition = inCondition;
                                inIf.TrueStatements.Add(new CodeAssignStatement(inLeft, new CodeArgumentReferenceExpression(paramName)));
                                inIf.FalseStatements.Add(new CodeAssignStatement(inLeft, new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value")));
                                method.Statements.Add(inIf);
                            }
                            else
                            {
                                instanceStmt = new CodeAssignStatement(
                                    new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(fieldName), "Value"),
                                    new CodeArgumentReferenceExpression(paramName));
                                method.Statements.Add(instanceStmt);
                            }
                        }
                        i++;
                    }
                    // Every parameter built here goes into the collection, the return value
                    // included, so that Result can be read after the call.
                    CodeMethodInvokeExpression pmInvoker = new CodeMethodInvokeExpression(
                        new CodeVariableReferenceExpression(parametersName),
                        "Add",
                        new CodeVariableReferenceExpression(fieldName));
                    method.Statements.Add(pmInvoker);
                }
            }

            // The arguments are this, connection, the type name and the routine name, plus the
            // collection when one was built.
            CodeExpression[] exprArgs = new CodeExpression[hasParameters ? 5 : 4];
            exprArgs[0] = new CodeThisReferenceExpression();
            exprArgs[1] = new CodeVariableReferenceExpression("connection");
            exprArgs[2] = new CodePrimitiveExpression(overType.Name);
            exprArgs[3] = new CodePrimitiveExpression(name);
            if (hasParameters)
            {
                exprArgs[4] = new CodeVariableReferenceExpression(parametersName);
            }
            // The type name is written into the method name, so the provider emits a static
            // OracleObject.ExecuteMethod call with no target object.
            CodeMethodInvokeExpression pMethodInvoker = new CodeMethodInvokeExpression(null, "OracleObject.ExecuteMethod", exprArgs);
            method.Statements.Add(pMethodInvoker);
            for (int i = 1; i < method.Parameters.Count; i++)
            {
                paramName = method.Parameters[i].Name;
                // Ref and out arguments are set from the collection after the call; an argument
                // named RESULT in any case is left out.
                if ((method.Parameters[i].Direction != FieldDirection.In) && (method.Parameters[i].Name.ToUpper(CultureInfo.InvariantCulture) != "RESULT"))
                {
                    // The collection entry is looked up by the Oracle parameter name kept in
                    // UserData, not by the generated argument name.
                    CodeExpression condParamValue = new CodePropertyReferenceExpression(
                        new CodeIndexerExpression(new CodeVariableReferenceExpression(parametersName),
                        new CodePrimitiveExpression(method.Parameters[i].UserData["OriginalName"])),
                        "Value");
                    CodeExpression condExpr = new CodeBinaryOperatorExpression(condParamValue,
                        CodeBinaryOperatorType.IdentityEquality,
                        new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value"));
                    CodeConditionStatement ifStmt = new CodeConditionStatement();
                    ifStmt.Condition = condExpr;
                    ifStmt.TrueStatements.Add(new CodeAssignStatement(
                        new CodeArgumentReferenceExpression(paramName), GetDefaultMethodValue((Type)method.Parameters[i].UserData["OriginalType"])));
                    ifStmt.FalseStatements.Add(new CodeAssignStatement(
                        new CodeArgumentReferenceExpression(paramName),
                        new CodeCastExpression(method.Parameters[i].Type, condParamValue)));
                    method.Statements.Add(ifStmt);
                }
            }
            if (returnValue != null)
            {
                // This block reads parametersName, and that local is declared whenever there is a
                // return value.
                CodeExpression condParamValue = new CodePropertyReferenceExpression(
                    new CodeIndexerExpression(new CodeVariableReferenceExpression(parametersName),
                    new CodePrimitiveExpression("Result")),
                    "Value");
                CodeExpression condExpr = new CodeBinaryOperatorExpression(condParamValue,
                    CodeBinaryOperatorType.IdentityEquality,
                    new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value"));
                CodeConditionStatement ifStmt = new CodeConditionStatement();
                ifStmt.Condition = condExpr;
                // A null result returns the default for the mapped return type, e.g. decimal.Zero
                // for a non-nullable NUMBER.
                ifStmt.TrueStatements.Add(new CodeMethodReturnStatement(GetDefaultMethodValue(GetTypeForValue(returnValue.OracleDbType, UseNullableTypes, returnValue.ArrayLength > 0))));
                // Otherwise the value is cast to the method's return type.
                ifStmt.FalseStatements.Add(new CodeMethodReturnStatement(new CodeCastExpression(method.ReturnType, condParamValue)));
                method.Statements.Add(ifStmt);
            }
            return method;
        }

        /// <summary>
        /// An empty attribute list in spi means every attribute is used. Otherwise the name must
        /// equal, with case, an entry of the list after QuoteIfNeed, so the entries have to be
        /// stored in that same quoted form.
        /// </summary>
        private static bool IsUsed(ObjectTypeInfo spi, OracleAttribute attribute)
        {
            string name = OracleUtils.QuoteIfNeed(attribute.Name);

            bool used = false;

            ArrayList attrList = spi.fAttributes;
            if (attrList.Count == 0)
                return true;

            for (int i = 0; i < attrList.Count; i++)
            {
                if ((string)attrList[i] == name)
                {
                    used = true;
                    break;
                }
            }
            return used;
        }

        /// <summary>
        /// Gives the value a generated member takes for DBNull: an empty string for strings; Zero,
        /// 0, new DateTime(0) or false for non-nullable value types; null for everything else.
        /// Nullable types and arrays never match the value-type checks, so they also get null.
        /// </summary>
        internal CodeExpression GetDefaultMethodValue(Type type)
        {
            if (type == typeof(string))
                return new CodePrimitiveExpression("");
            if ((type == typeof(decimal) || type == typeof(TimeSpan))
                && !UseNullableTypes)
            {
                return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(type), "Zero");
            }
            if (type == typeof(int) && !UseNullableTypes)
                return new CodePrimitiveExpression(0);
            if (type == typeof(long) && !UseNullableTypes)
                return new CodePrimitiveExpression(0);
            if (type == typeof(DateTime) && !UseNullableTypes)
                return new CodeObjectCreateExpression(typeof(DateTime), new CodePrimitiveExpression(0));
            if (type == typeof(bool) && !UseNullableTypes)
                return new CodePrimitiveExpression(false);
            return new CodePrimitiveExpression(null);
        }

        /// <summary>
        /// Turns an Oracle name into a member name. Only ASCII letters, digits and underscores are
        /// considered; a ':' ends the scan and other characters are dropped. Under Capitalized with
        /// underscores removed, EMP_NAME gives EmpName, or empName with firstUpper false. A name
        /// with nothing usable gives an empty string.
        /// </summary>
        internal string GetCase(string name, bool firstUpper)
        {
            if (name != null && name.Length > 0)
            {
                char[] arr = new char[name.Length];
                int index = 0;
                int prevBreak = 0;
                int lastChar = -2;
                for (int i = 0; i < name.Length; i++)
                {
                    // lastChar marks the underscore position, so the letter right after it is
                    // capitalized under Capitalized whether or not the underscore itself is kept.
                    if (name[i] == '_')
                    {
                        lastChar = i;
                        if (RemoveUnderscores)
                            continue;
                        arr[index] = name[i];
                        prevBreak++;
                    }
                    else if ((name[i] >= 'A' && name[i] <= 'Z') || (name[i] >= 'a' && name[i] <= 'z'))
                    {
                        switch (this.nameCase)
                        {
                            case NameCase.Capitalized:
                                // Under Capitalized, the first written letter is upper-case only
                                // with firstUpper, a letter after an underscore is always
                                // upper-case, and the rest are lower-case. The other modes ignore
                                // firstUpper.
                                if (((index == 0 || prevBreak == i + 1) && firstUpper) || lastChar == i - 1)
                                    arr[index] = Char.ToUpper(name[i], CultureInfo.InvariantCulture);
                                else
                                    arr[index] = Char.ToLower(name[i], CultureInfo.InvariantCulture);
                                break;
                            case NameCase.Lowercase:
                                arr[index] = Char.ToLower(name[i], CultureInfo.InvariantCulture);
                                break;
                            case NameCase.Uppercase:
                                arr[index] = Char.ToUpper(name[i], CultureInfo.InvariantCulture);
                                break;
                            case NameCase.Unchanged:
                                arr[index] = name[i];
                                break;
                        }
                    }
                    else if (Char.IsDigit(name[i]))
                    {
                        // A digit is dropped when nothing has been written yet, so 2ND_ADDR gives
                        // NdAddr rather than a name that starts with a digit.
                        if ((index == 0) || (prevBreak == i + 1))
                            continue;
                        arr[index] = name[i];
                    }
                    else if (name[i] == ':')
                        break;
                    else
                        continue;
                    // Only written characters advance index; skipped ones leave arr unused past
                    // it.
                    index++;
                }
                // Only the first index characters of arr form the result.
                return new String(arr, 0, index);
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps an Oracle type to the CLR or library type used for fields, parameters and defaults.
        /// useNullable wraps only the value types. Any OracleDbType not listed throws
        /// NotSupportedException, which stops generation of the member being built.
        /// </summary>
        internal static Type GetTypeForValue(OracleDbType dbType, bool useNullable, bool isArray)
        {
            Type type;
            switch (dbType)
            {
                case OracleDbType.Char:
                case OracleDbType.Clob:
                case OracleDbType.Long:
                case OracleDbType.NChar:
                case OracleDbType.NClob:
                case OracleDbType.NVarChar:
                case OracleDbType.RowId:
                case OracleDbType.VarChar:
                case OracleDbType.Xml:
                    type = typeof(string);
                    break;

                case OracleDbType.Integer:
                    if (useNullable)
                        type = typeof(int?);
                    else
                        type = typeof(int);
                    break;

                case OracleDbType.Double:
                case OracleDbType.Number:
                    if (useNullable)
                        type = typeof(decimal?);
                    else
                        type = typeof(decimal);
                    break;

                case OracleDbType.Date:
                case OracleDbType.TimeStamp:
                case OracleDbType.TimeStampLTZ:
                case OracleDbType.TimeStampTZ:
                    if (useNullable)
                        type = typeof(DateTime?);
                    else
                        type = typeof(DateTime);
                    break;

                case OracleDbType.BFile:
                case OracleDbType.Blob:
                case OracleDbType.LongRaw:
                case OracleDbType.Raw:
                    type = typeof(byte[]);
                    break;

                case OracleDbType.IntervalDS:
                    if (useNullable)
                        type = typeof(TimeSpan?);
                    else
                        type = typeof(TimeSpan);
                    break;

                case OracleDbType.IntervalYM:
                    if (useNullable)
                        type = typeof(long?);
                    else
                        type = typeof(long);
                    break;

                case OracleDbType.Boolean:
                    if (useNullable)
                        type = typeof(bool?);
                    else
                        type = typeof(bool);
                    break;

                case OracleDbType.Cursor:
                    type = typeof(OracleCursor);
                    break;

                case OracleDbType.Object:
                    type = typeof(OracleObject);
                    break;

                case OracleDbType.Array:
                    type = typeof(OracleArray);
                    break;

                case OracleDbType.Table:
                    type = typeof(OracleTable);
                    break;

                case OracleDbType.Ref:
                    type = typeof(OracleRef);
                    break;

                case OracleDbType.AnyData:
                    type = typeof(OracleAnyData);
                    break;

                default:
                    throw new NotSupportedException();
            }
            // For array-bound parameters, an empty array of the mapped type gives the array type,
            // e.g. decimal[].
            if (isArray)
                return Array.CreateInstance(type, 0).GetType();
            else
                return type;
        }

        /// <summary>
        /// Names the Convert method used for numeric types in the generated conversion code, for
        /// both plain and nullable forms; null tells callers to emit a cast instead.
        /// </summary>
        internal static string GetToValueMethod(Type type)
        {
            if (type == typeof(int) || type == typeof(int?))
                return "Convert.ToInt32";
            else if (type == typeof(long) || type == typeof(long?))
                return "Convert.ToInt64";
            else if (type == typeof(short) || type == typeof(short?))
                return "Convert.ToInt16";
            else if (type == typeof(decimal) || type == typeof(decimal?))
                return "Convert.ToDecimal";
            else if (type == typeof(double) || type == typeof(double?))
                return "Convert.ToDouble";
            else if (type == typeof(float) || type == typeof(float?))
	            return "Convert.ToSingle";
            else if (type == typeof(byte) || type == typeof(byte?))
	            return "Convert.ToByte";
            else if (type == typeof(sbyte) || type == typeof(sbyte?))
	            return "Convert.ToSByte";
            else return null;
        }

        /// <summary>
        /// Lists the member routines of overType by its schema and type name.
        /// </summary>
        private string[] GetProcList(OracleType overType)
        {
            return GetProcList(overType.SchemaName, overType.TypeName);
        }

        /// <summary>
        /// The members of an object type, or the procedures and functions of a package.
        /// </summary>
        internal string[] GetProcList(string schemaName, string typeName)
        {
            // Returns one entry per routine and overload, in name order, ready to be appended to
            // the type name in a stored-procedure command.
            if (Utils.IsEmpty(schemaName) || Utils.IsEmpty(typeName))
                throw new ArgumentException(constNamesIsEmpty);
            // DISTINCT leaves one row per routine name and overload, and NVL turns a missing
            // overload into 0.
            string sql = "SELECT DISTINCT object_name, NVL(overload, 0) overload FROM sys.all_arguments WHERE owner = :owner AND package_name = :package_name ORDER BY 1";

            OracleCommand cmd = new OracleCommand(sql, connection);
            // The dictionary is queried with unquoted names, while the names read back are
            // re-quoted when needed.
            cmd.Parameters.Add(new OracleParameter("owner", OracleUtils.UnQuote(schemaName)));
            cmd.Parameters.Add(new OracleParameter("package_name", OracleUtils.UnQuote(typeName)));
            OracleDataReader reader = cmd.ExecuteReader();

            ArrayList list = new ArrayList();
            while (reader.Read())
            {
                // Allow for overloaded procedures
                int overload = reader.GetInt32(1);
                string procedureName = reader.GetString(0);
                // A name made only of whitespace is wrapped in double quotes before QuoteIfNeed.
                if (procedureName != null && procedureName != "" && procedureName.Trim() == "")
                    procedureName = "\"" + procedureName + "\"";
                procedureName = OracleUtils.QuoteIfNeed(procedureName);
                // An overloaded routine gets its overload number after a colon, e.g. CALC:2;
                // GetCase later stops at that colon.
                if (overload > 0)
                    procedureName = procedureName + ":" + overload;
                list.Add(procedureName);
            }
            reader.Close();
            string[] procNames = new string[list.Count];
            list.CopyTo(procNames);
            return procNames;
        }

        /// <summary>
        /// Works like the private GetClassName but lets the caller choose whether case is ignored;
        /// names are numbered from the original, e.g. Calc, Calc1, Calc2.
        /// </summary>
        internal string GetClassName(ArrayList classNames, string className, bool ignoreCase)
        {
            string result = className;
            int i = 1;
            while (true)
            {
                bool alreadyUsed = false;
                foreach (string str in classNames)
                {
                    if (string.Compare(str, result, ignoreCase) == 0)
                    {
                        alreadyUsed = true;
                        break;
                    }
                }
                if (!alreadyUsed)
                {
                    classNames.Add(result);
                    return result;
                }
                result = className + (i++).ToString();
            }
        }

        /// <summary>
        /// A parameter of an object type with a known type name is described on the connection. Its
        /// real DbType (object, array or table) and its description then pick either the wrapper
        /// class or a library type. Array-bound parameters are passed on as arrays to
        /// CreateCodeTypeReference.
        /// </summary>
        private CodeTypeReference CreateCodeTypeReferenceForParam(OracleParameter param, OracleConnection connection, bool useNullable)
        {
            OracleDbType dbType = param.OracleDbType;
            OracleType objectType = null;
            if (dbType == OracleDbType.Object)
            {
                string typeName = param.ObjectTypeName;
                if (typeName != null && typeName != "")
                {
                    objectType = OracleType.GetObjectType(typeName, connection);
                    dbType = objectType.DbType;
                }
            }
            return CreateCodeTypeReference(dbType, objectType, useNullable, param.ArrayLength > 0);
        }
    }
}
