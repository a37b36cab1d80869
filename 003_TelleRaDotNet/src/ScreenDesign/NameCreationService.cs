/*
 * Builds a default component name from the type name, with its first letter lowercased, plus the
 * lowest unused number. It also checks names against an identifier rule, and ValidateName throws
 * when that rule fails.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Names new designed components after their type, numbered to be unique in the container
    /// (baseForm1, shapeProxy2...).
    /// </summary>
    public class NameCreationService : INameCreationService
    {
        public string CreateName(IContainer Container, Type DataType)
        {
            string baseName = DataType.Name.Substring(0, 1).ToLower() + DataType.Name.Substring(1);
            int number = 1;
            // A null container always gets number 1.
            if (Container != null)
            {
                // Counts up from 1 until the container has no component of that name: with
                // baseForm1 and baseForm2 present, a new BaseForm gets baseForm3.
                while (Container.Components[baseName + number] != null)
                {
                    number++;
                }
            }
            return baseName + number;
        }

        public bool IsValidName(string Name)
        {
            // char.IsLetter accepts any Unicode letter, not only ASCII.
            if (string.IsNullOrEmpty(Name) || !(char.IsLetter(Name[0]) || Name[0] == '_'))
            {
                return false;
            }
            foreach (char c in Name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }

        public void ValidateName(string Name)
        {
            if (!IsValidName(Name))
            {
                // Throws a plain Exception that carries the rejected name.
                throw new Exception("\"" + Name + "\" is not a valid name.  A name starts with a letter or an underscore and holds only letters, digits and underscores.");
            }
        }
    }
}
