/*
 * Holds one activity log entry as a public Name/Value pair. Its static checks test a candidate
 * name or value, add a readable message to the caller's list when a rule fails, and return false
 * at the first failed rule.
 */
using Jalnora.Architecture.Common.Objects;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LanviRa.Utils
{
    public class ActivityLogItem
    {
        public string Name;
        public string Value;

        public ActivityLogItem() { }

        public static bool ValidateActivityItemName(string name, List<string> messages)
        {
            // Null, empty or whitespace-only names stop here, before the pattern check. "Total_1"
            // passes the pattern, while "1Total" and "my name" fail it.
            if (String.IsNullOrWhiteSpace(name))
            {
                messages.Add("Name cannot be empty.");
                return false;
            }
            //Validate name
            else if (!Regex.IsMatch(name, @"^[a-zA-Z][a-zA-Z0-9_]*$"))
            {
                messages.Add("Name must start with a letter and, not contain spaces or special characters.");
                return false;
            }
            return true;
        }

        public static bool ValidateActivityItemValue(string value, KBObject kbObject, List<string> messages)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                messages.Add("Value cannot be empty.");
                return false;
            }
            // The value is checked for emptiness first, then handed to
            // ExpressionValidation.ValidAssignment along with kbObject and the same messages list.
            if (!ExpressionValidation.ValidAssignment(value, kbObject, messages))
                return false;
            return true;
        }
    }
}
