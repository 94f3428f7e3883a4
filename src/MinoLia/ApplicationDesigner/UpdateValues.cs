/*
 * Dictionary of pending column values that stores each new value and tells the caller whether the
 * entry changed.
 */
using System;
using System.Collections.Generic;

using System.Data;

namespace MinoLia.ApplicationDesigner
{
    public class UpdateValues : Dictionary<string, Object>
    {
        public bool AddCompare(string name, Object newValue)
        {
            // null is stored as DBNull.Value, so a second DBNull for the same key returns false.
            // Any other pair counts as a change without the values being compared, so storing 5
            // over 5 still returns true.
            if (newValue == null)
                newValue = DBNull.Value;
            if (ContainsKey(name)) {
                if (Convert.IsDBNull(this[name]) && Convert.IsDBNull(newValue)) {
                    return false;
                }
                else if (!Convert.IsDBNull(this[name]) && Convert.IsDBNull(newValue)) {
                    this[name] = DBNull.Value;
                    return true;
                }
                else if (Convert.IsDBNull(this[name]) && !Convert.IsDBNull(newValue)) {
                    this[name] = newValue;
                    return true;
                }
                else
                {
                    this[name] = newValue;
                    return true;
                }
            }
            else {
                Add(name, newValue);
                return true;
            }

        }
    }
}
