/*
 * Applies model renames to the generated C# or VB code through the Visual Studio code model.
 * Refactoring first groups the rename requests with SortRefactoringCodeObjects: class and enum
 * renames become keys, and property, enum-member and namespace renames attach to the class or enum
 * whose new name they name as parent. For each group it walks the project items, finds the target
 * element with the Find helpers and renames it with RenameElement. It stops at the first item
 * where the main rename succeeds. The private searchers walk namespaces and type members
 * depth-first, using getChildren for recursion.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.EdmxProvider;
using EnvDTE80;
using vsCMElement = EnvDTE.vsCMElement;

namespace Devart.EntityDeveloper.Vs
{
  internal static class VsModelRefactoringHelper
  {
    /// <summary>
    /// Only items whose names end in ".cs" or ".vb" are searched; each is searched with a
    /// CodeDomProvider for its language so that names are escaped for that language. An empty item
    /// list does nothing.
    /// </summary>
    public static void Refactoring(List<ProjectItem> projectItems, List<RefactoringCodeObject> refactoringObjects)
    {
      Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> dict = SortRefactoringCodeObjects(refactoringObjects);
      if (projectItems.Count > 0)
      {
        foreach (KeyValuePair<RefactoringCodeObject, List<RefactoringCodeObject>> kvp in dict)
        {
          foreach (ProjectItem projectItem in projectItems)
          {
            if (projectItem.Name.EndsWith(".cs") || projectItem.Name.EndsWith(".vb"))
            {
              CodeDomProvider provider;
              if (projectItem.Name.EndsWith(".cs"))
                provider = CodeDomProvider.CreateProvider("C#");
              else
                provider = CodeDomProvider.CreateProvider("VB");

              // Success reflects only the group's main rename; the results of its child renames
              // are ignored.
              bool success = false;
              switch (kvp.Key.Kind)
              {
                case RefactoringCodeKind.ClassName:
                  // The class is found by its old name. After RenameSymbol, child properties are
                  // searched under that same element's children.
                  CodeElement2 codeElementClass = FindClass(projectItem, ModelUtils.GetEscapedString(kvp.Key.Name, provider));
                  success = RenameElement(codeElementClass, ModelUtils.GetEscapedString(kvp.Key.NewName, provider));
                  if (success)
                  {
                    foreach (RefactoringCodeObject refactoringObject in kvp.Value)
                    {
                      // Child properties are matched by their old names.
                      if (refactoringObject.Kind == RefactoringCodeKind.PropertyName)
                        RenameElement(findMemberByName(codeElementClass.Children, vsCMElement.vsCMElementProperty, refactoringObject.Name) as CodeElement2, ModelUtils.GetEscapedString(refactoringObject.NewName, provider));
                      // The namespace is found as the one holding a type named with the class's
                      // new name, because the class has already been renamed at this point.
                      if (refactoringObject.Kind == RefactoringCodeKind.Namespace)
                        RenameElement(FindNamespace(projectItem, ModelUtils.GetEscapedString(kvp.Key.NewName, provider)), ModelUtils.GetEscapedString(refactoringObject.NewName, provider));
                    }
                  }
                  break;
                case RefactoringCodeKind.EnumName:
                  CodeElement2 codeElementEnum = FindEnum(projectItem, ModelUtils.GetEscapedString(kvp.Key.Name, provider));
                  success = RenameElement(codeElementEnum, ModelUtils.GetEscapedString(kvp.Key.NewName, provider));
                  if (success)
                  {
                    foreach (RefactoringCodeObject refactoringObject in kvp.Value)
                    {
                      // A namespace is located by the enum's new name, as for a class.
                      if (refactoringObject.Kind == RefactoringCodeKind.Namespace)
                        RenameElement(FindNamespace(projectItem, ModelUtils.GetEscapedString(kvp.Key.NewName, provider)), ModelUtils.GetEscapedString(refactoringObject.NewName, provider));
                      else
                        RenameElement(findMemberByName(codeElementEnum.Children, vsCMElement.vsCMElementVariable, refactoringObject.Name) as CodeElement2, ModelUtils.GetEscapedString(refactoringObject.NewName, provider));
                    }
                  }
                  break;
                case RefactoringCodeKind.PropertyName:
                  // A standalone property rename locates its class by ParentName.
                  success = RenameElement(FindClassProperty(projectItem, ModelUtils.GetEscapedString(kvp.Key.ParentName, provider), ModelUtils.GetEscapedString(kvp.Key.Name, provider)), ModelUtils.GetEscapedString(kvp.Key.NewName, provider));
                  break;
                case RefactoringCodeKind.EnumMemberName:
                  success = RenameElement(FindEnumMember(projectItem, ModelUtils.GetEscapedString(kvp.Key.ParentName, provider), ModelUtils.GetEscapedString(kvp.Key.Name, provider)), ModelUtils.GetEscapedString(kvp.Key.NewName, provider));
                  break;
                case RefactoringCodeKind.Namespace:
                  success = RenameElement(FindNamespace(projectItem, ModelUtils.GetEscapedString(kvp.Key.ParentName, provider)), ModelUtils.GetEscapedString(kvp.Key.NewName, provider));
                  break;
              }
              // Once one file accepts the rename, the group is done, so later files are not
              // touched for that group.
              if (success)
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns false both for a null element and when RenameSymbol throws, so a failed lookup and a
    /// failed rename look the same to the caller.
    /// </summary>
    public static bool RenameElement(CodeElement2 element, string newName)
    {
      try
      {
        if (element != null)
        {
          element.RenameSymbol(newName);
          return true;
        }
        return false;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// A child attaches to the first class or enum key whose NewName equals its ParentName.
    /// Otherwise it becomes a standalone key with an empty list. For example, a property whose
    /// ParentName is "B" goes under a class renamed from "A" to "B". Dictionary.Add throws if an
    /// equal object is added twice.
    /// </summary>
    private static Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> SortRefactoringCodeObjects(List<RefactoringCodeObject> refactoringCodeObjs)
    {
      Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> dict = new Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>>();

      foreach (RefactoringCodeObject elem in refactoringCodeObjs.Where(x => isClassNameOrEnumName(x)))
        dict.Add(elem, new List<RefactoringCodeObject>());

      foreach (RefactoringCodeObject refactoringCodeObject in refactoringCodeObjs.Where(x => isPropertyMemberOrNamespace(x)))
      {
        RefactoringCodeObject parentElement = dict.Keys.FirstOrDefault(o => o.NewName == refactoringCodeObject.ParentName);

        if (parentElement != null)
          dict[parentElement].Add(refactoringCodeObject);
        else
          dict.Add(refactoringCodeObject, new List<RefactoringCodeObject>());
      }
      return dict;
    }

    public static CodeElement2 FindClass(ProjectItem projectItem, string name)
    {
      if (projectItem.FileCodeModel != null)
        return find(projectItem.FileCodeModel.CodeElements, vsCMElement.vsCMElementClass, name) as CodeElement2;
      return null;
    }

    public static CodeElement2 FindEnum(ProjectItem projectItem, string name)
    {
      if (projectItem.FileCodeModel != null)
        return find(projectItem.FileCodeModel.CodeElements, vsCMElement.vsCMElementEnum, name) as CodeElement2;
      return null;
    }

    /// <summary>
    /// Returns the namespace that contains a class or enum with the given name, not a namespace
    /// with that name.
    /// </summary>
    public static CodeElement2 FindNamespace(ProjectItem projectItem, string parentName)
    {
      if (projectItem.FileCodeModel != null)
        return findNamespaceByName(projectItem.FileCodeModel.CodeElements, parentName) as CodeElement2;
      return null;
    }

    public static CodeElement2 FindClassProperty(ProjectItem projectItem, string className, string name)
    {
      CodeElement2 codeElementClass = FindClass(projectItem, className);
      if (codeElementClass != null)
        return findMemberByName(codeElementClass.Children, vsCMElement.vsCMElementProperty, name) as CodeElement2;
      return null;
    }

    public static CodeElement2 FindEnumMember(ProjectItem projectItem, string enumName, string name)
    {
      CodeElement2 codeElementEnum = FindEnum(projectItem, enumName);
      if (codeElementEnum != null)
        return findMemberByName(codeElementEnum.Children, vsCMElement.vsCMElementVariable, name) as CodeElement2;
      return null;
    }

    public static CodeElement2 FindClassMethod(ProjectItem projectItem, string className, string name)
    {
      CodeElement2 codeElementClass = FindClass(projectItem, className);
      if (codeElementClass != null)
        return findMemberByName(codeElementClass.Children, vsCMElement.vsCMElementFunction, name) as CodeElement2;
      return null;
    }

    /// <summary>
    /// Depth-first search through namespaces and types. An element of the requested kind is never
    /// descended into, so only its own name is checked.
    /// </summary>
    private static CodeElement findMemberByName(CodeElements elements, vsCMElement type, string name)
    {
      if (elements != null)
      {
        foreach (CodeElement codeElement in elements)
        {
          if (codeElement.Kind == type)
          {
            if (codeElement.Name == name)
              return codeElement;
          }
          else
          {
            CodeElement element = findMemberByName(getChildren(codeElement), type, name);
            if (element != null)
              return element;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the first top-level namespace that holds the named type at any depth. A type inside
    /// a nested namespace therefore yields the outer namespace.
    /// </summary>
    private static CodeElement findNamespaceByName(CodeElements elements, string name)
    {
      if (elements != null)
      {
        foreach (CodeElement codeElement in elements)
        {
          if (codeElement.Kind != vsCMElement.vsCMElementImportStmt)
          {
            if (codeElement.Kind == vsCMElement.vsCMElementNamespace)
            {
              if (getChildName(getChildren(codeElement), name) != null)
                return codeElement;
            }
            else
            {
              CodeElement element = findNamespaceByName(getChildren(codeElement), name);
              if (element != null)
                return element;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Matching-kind elements are not searched inside, so a class nested within another class is
    /// not found by a class search.
    /// </summary>
    private static CodeElement find(CodeElements elements, vsCMElement type, string name)
    {
      if (elements != null)
      {
        foreach (CodeElement codeElement in elements)
        {
          if (codeElement.Kind != vsCMElement.vsCMElementImportStmt)
          {
            if (codeElement.Kind == type)
            {
              if (codeElement.Name == name)
                return codeElement;
            }
            else
            {
              CodeElement element = find(getChildren(codeElement), type, name);
              if (element != null)
                return element;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Matches a class or enum by name and recurses through every other container, such as
    /// namespaces, structs and interfaces, but not into classes or enums.
    /// </summary>
    private static CodeElement getChildName(CodeElements elements, string name)
    {
      if (elements != null)
      {
        foreach (CodeElement codeElement in elements)
        {
          if (codeElement.Kind != vsCMElement.vsCMElementImportStmt)
          {
            if (codeElement.Kind == vsCMElement.vsCMElementClass || codeElement.Kind == vsCMElement.vsCMElementEnum)
            {
              if (codeElement.Name == name)
                return codeElement;
            }
            else
            {
              CodeElement element = getChildName(getChildren(codeElement), name);
              if (element != null)
                return element;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Only namespaces and types have members. Every other element returns null, which the
    /// searchers treat as having no children.
    /// </summary>
    private static CodeElements getChildren(CodeElement codeElement)
    {
      CodeElements children = null;
      if (codeElement is CodeNamespace)
        children = ((CodeNamespace)codeElement).Members;
      else if (codeElement is CodeType)
        children = ((CodeType)codeElement).Members;
      return children;
    }

    private static bool isClassNameOrEnumName(RefactoringCodeObject refactoringCodeObject)
    {
      return refactoringCodeObject.Kind == RefactoringCodeKind.ClassName || refactoringCodeObject.Kind == RefactoringCodeKind.EnumName;
    }

    private static bool isPropertyMemberOrNamespace(RefactoringCodeObject refactoringCodeObject)
    {
      return refactoringCodeObject.Kind == RefactoringCodeKind.PropertyName || refactoringCodeObject.Kind == RefactoringCodeKind.EnumMemberName || refactoringCodeObject.Kind == RefactoringCodeKind.Namespace;
    }
  }
}
