/*
 * Collects rules read from XML configuration elements. Each rule names a watched register, a mask
 * and a value to compare, and a register to hide. AddObserverFromNode turns the attributes of one
 * element into an Observer and stores it, and the lookup methods then select rules by register
 * number. Mask and value stay as raw attribute text, and no comparison is made here.
 */
using VeldaNix.LibCs;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace MultiConf.Classes
{
    /// <summary>
    /// Register numbers are integers parsed from hexadecimal text; Mask and ValueToCompareWith stay
    /// as strings.
    /// </summary>
    public class Observer
    {
        public Observer()
        {
        }
        public string NodeTitle { get; set; }
        public int ObservedRegister { get; set; }
        public string Mask { get; set; }
        public string ValueToCompareWith { get; set; }
        public int RegisterToHide { get; set; }
    }

    public class Observers
    {
        List<Observer> ObservingNodes = new List<Observer>();

        public Observers()
        {
        }

        public void AddObserverFromNode(XmlNode node)
        {
            if (node.Attributes == null)
            {
                return;
            }

            string title = "";
            if (node.Attributes["title"] != null)
            {
                title = node.Attributes["title"].Value;
                String t = T._(title);
            }
           // Both register attributes are parsed as hex, so "1A" gives 26, and text that is not
           // hex makes Convert.ToInt32 throw. A missing attribute gives 0.
           int if_register = node.Attributes["if-register"] != null ? Convert.ToInt32(node.Attributes["if-register"].Value, 16) : 0;
           int if_register_to_hide = node.Attributes["if-register-to-hide"] != null ? Convert.ToInt32(node.Attributes["if-register-to-hide"].Value, 16) : 0;

            // Register 0, whether missing or written as "0", means the element holds no rule, and
            // nothing is stored.
            if (if_register == 0)
            {
                // no register setting found
                return;
            }
            // A missing mask or value defaults to the text "00".
            string mask = node.Attributes["if-mask"] != null ? node.Attributes["if-mask"].Value : "00";
            string value = node.Attributes["if-value"] != null ? node.Attributes["if-value"].Value : "00";

            Observer observer = new Observer()
            {
                NodeTitle = title,
                ObservedRegister = if_register,
                Mask = mask,
                ValueToCompareWith = value,
                RegisterToHide = if_register_to_hide
            };

            // The cast keeps only the low byte in the log, so register 0x1A3 is logged as A3; the
            // stored rule keeps the full number.
            Logger.Trace("Adding a new observer for register: 0x" + BinConvert.ToHex((byte)if_register));
            ObservingNodes.Add(observer);
        }

        public bool HasObservers()
        {
            if (ObservingNodes.Count > 0)
            {
                return true;
            }
            return false;
        }

        public bool HasObserverForRegister(int register)
        {
            if (ObservingNodes.Count == 0)
            {
                return false;
            }
            foreach (Observer observer in ObservingNodes)
            {
                if (observer.ObservedRegister.Equals(register))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new list in the order the rules were added, so the caller may change it; an
        /// empty list means no rule for that register.
        /// </summary>
        public List<Observer> GetObserversListFromRegister(int register)
        {
            List<Observer> _listOfObservers = new List<Observer>();

            foreach (Observer observer in ObservingNodes)
            {
                if (observer.ObservedRegister.Equals(register))
                {
                    _listOfObservers.Add(observer);
                }
            }
            return _listOfObservers;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it change this collection.
        /// </summary>
        public List<Observer> GetAllObservers()
        {
            return ObservingNodes;
        }
    }
}
