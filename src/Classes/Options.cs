/*
 * Defines attributes that mark properties as user options and convert between a property's typed
 * value and a list of display strings. Each option subclass supplies its allowed strings, writes a
 * chosen string into the property through reflection and reads the property back as one of those
 * strings. OptionBinding ties one attribute to a property and target object, so callers can get,
 * set and post-apply values without knowing the option type. Fullscreen, display and resolution
 * options set the delay flag, which callers read through IsDelay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;

namespace GartaLin.Classes
{
    /// <summary>
    /// Restricted to properties. Tag and name are stored as given and exposed through getters. The
    /// base class converts nothing on set and reads values with ToString.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BaseOption : System.Attribute
    {
        private string name, tag;
        /// <summary>
        /// Set by subclasses whose changes are marked as delayed; GetDelayFlag exposes it.
        /// </summary>
        protected bool delayFlag = false;

        public BaseOption(string tag, string name)
        {
            this.tag = tag;
            this.name = name;
        }

        public bool GetDelayFlag()
        {
            return this.delayFlag;
        }

        public string GetTag()
        {
            return this.tag;
        }

        public string GetName()
        {
            return this.name;
        }

        public virtual string[] GetPossibleValues()
        {
            return new string[0];
        }

        public virtual void SetStringValue(PropertyInfo info, System.Object obj, string value)
        {

        }

        public virtual string GetCurrentValue(PropertyInfo info, System.Object obj)
        {
            return info.GetValue(obj, null).ToString();
        }

        public virtual void PostApply(PropertyInfo info, System.Object obj)
        {

        }
    }

    public class BoolOption : BaseOption
    {
        private bool[] valuesMap = new bool[]
        {
            true,
            false
        };

        private string[] possibleValues = new string[]
        {
            "_OPTION_ON",
            "_OPTION_OFF"
        };

        public BoolOption(string tag, string name) : base(tag, name)
        {
            
        }
        
        public override string[] GetPossibleValues()
        {
            return this.possibleValues;
        }

        public override void SetStringValue(PropertyInfo info, System.Object obj, string value)
        {
            base.SetStringValue(info, obj, value);

            // Unknown strings fall back to index 0, so anything other than _OPTION_OFF sets the
            // property to true.
            int valueIndex = System.Array.IndexOf<string>(this.possibleValues, value);
            if (valueIndex < 0)
            {
                valueIndex = 0;
            }

            info.SetValue(obj, this.valuesMap[valueIndex], null);
        }

        public override string GetCurrentValue(PropertyInfo info, System.Object obj)
        {
            bool boolValue = (bool)info.GetValue(obj, null);
            // Reports true as _OPTION_ON and false as _OPTION_OFF.
            return boolValue ? this.possibleValues[0] : this.possibleValues[1];
        }
    }

    public class FullscreenOption : BoolOption
    {

        public FullscreenOption(string tag, string name)
            : base(tag, name)
        {
            // Uses the same on/off mapping as BoolOption, only marked as delayed.
            delayFlag = true;
        }
    }

    public class VolumeOption : BaseOption
    {
        private int[] valuesMap = new int[]
        {
            0,
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10
        };

        private string[] possibleValues = new string[]
        {
             "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"
        };

        public VolumeOption(string tag, string name) : base(tag, name)
        {
            
        }

        public override string[] GetPossibleValues()
        {
            return this.possibleValues;
        }

        public override void SetStringValue(PropertyInfo info, System.Object obj, string value)
        {
            base.SetStringValue(info, obj, value);

            int valueIndex = System.Array.IndexOf<string>(this.possibleValues, value);
            if (valueIndex < 0)
            {
                valueIndex = 0;
            }

            // Stores the chosen step times ten, so 7 becomes 70 and the property ranges from 0 to
            // 100. An unknown string gives 0.
            info.SetValue(obj, this.valuesMap[valueIndex] * 10, null);
        }

        public override string GetCurrentValue(PropertyInfo info, System.Object obj)
        {
            // Reverses the scaling: 73 reads as 7.3, rounds to 7 and returns "7". A value whose
            // rounded tenth falls outside 0 to 10, such as 150, falls back to "0". The property
            // value is unboxed as a float.
            int intValue = Mathf.RoundToInt((float)info.GetValue(obj, null) / 10);
            int valueIndex = System.Array.IndexOf<int>(this.valuesMap, intValue);
            if (valueIndex < 0)
            {
                valueIndex = 0;
            }

            return this.possibleValues[valueIndex];
        }
    }

    public class DisplayOption : BaseOption
    {
        public DisplayOption(string tag, string name) : base (tag, name)
        {
            delayFlag = true;
        }
        
        public override string[] GetPossibleValues()
        {
            List<string> displaysPossibleValues = new List<string>();
            // One entry per connected display, given as its index string: two displays give "0"
            // and "1".
            for (int i = 0; i < Display.displays.Length; ++i)
            {
                displaysPossibleValues.Add(i.ToString());
            }

            return displaysPossibleValues.ToArray();
        }

        public override void SetStringValue(PropertyInfo info, System.Object obj, string value)
        {
            base.SetStringValue(info, obj, value);
            
            // Expects one of the index strings; int.Parse throws FormatException on anything
            // non-numeric.
            info.SetValue(obj, int.Parse(value), null);
        }

        public override string GetCurrentValue(PropertyInfo info, System.Object obj)
        {
            return ((int)info.GetValue(obj, null)).ToString();
        }

        public override void PostApply(PropertyInfo info, System.Object obj)
        {
            // Reads the property and writes the same value back, which runs its setter again with
            // the value it already holds.
            info.SetValue(obj, int.Parse(this.GetCurrentValue(info, obj)), null);
        }
    }

    public class ResolutionOption : BaseOption
    {
        public ResolutionOption(string tag, string name)
            : base(tag, name)
        {
            delayFlag = true;
        }

        public override string[] GetPossibleValues()
        {
            // Keeps modes wider than 1000 and taller than 760 as WIDTHxHEIGHT strings: 1024x768
            // stays and 1280x720 is dropped. Modes that differ only in refresh rate produce
            // repeated strings.
            return Screen.resolutions.Where(x => x.width > 1000 && x.height > 760).Select(x => x.width + "x" + x.height).ToArray();
        }

        public override void SetStringValue(PropertyInfo info, System.Object obj, string value)
        {
            base.SetStringValue(info, obj, value);

            // Stores the raw string as is, so the property holds text such as 1280x800.
            info.SetValue(obj, value, null);
        }

        public override string GetCurrentValue(PropertyInfo info, System.Object obj)
        {
            return (string)info.GetValue(obj, null);
        }
    }

    public class QualityOption : BaseOption
    {
        private int[] valuesMap = new int[]
        {
            0,
            1,
            2,
            3,
            4
        };

        private string[] possibleValues = new string[]
        {
            "_OPTION_Q_LOWEST",
            "_OPTION_Q_LOW",
            "_OPTION_Q_NORMAL",
            "_OPTION_Q_HIGH",
            "_OPTION_Q_ULTRA"
        };

        public QualityOption(string tag, string name) : base(tag, name)
        {
        }

        public override string[] GetPossibleValues()
        {
            return this.possibleValues;
        }

        public override void SetStringValue(PropertyInfo info, System.Object obj, string value)
        {
            base.SetStringValue(info, obj, value);

            int valueIndex = System.Array.IndexOf<string>(this.possibleValues, value);
            if (valueIndex < 0)
            {
                // Unknown names fall back to the lowest level, 0.
                valueIndex = 0;
            }

            info.SetValue(obj, this.valuesMap[valueIndex], null);
        }

        public override string GetCurrentValue(PropertyInfo info, System.Object obj)
        {
            int intValue = (int)info.GetValue(obj, null);
            // Numbers outside 0 to 4 are reported as _OPTION_Q_LOWEST.
            int valueIndex = System.Array.IndexOf<int>(this.valuesMap, intValue);
            if (valueIndex < 0)
            {
                valueIndex = 0;
            }

            return this.possibleValues[valueIndex];
        }
    }

    /// <summary>
    /// Binds one option attribute to a property on a target so callers can read, set and post-apply
    /// it as strings.
    /// </summary>
    public class OptionBinding
    {
        public PropertyInfo info;
        public BaseOption attribute;
        public System.Object target;
        public System.Object latestValue;

        public OptionBinding(PropertyInfo info, BaseOption attribute, System.Object target)
        {
            this.info = info;
            this.attribute = attribute;
            this.target = target;
        }

        public string GetCurrentValue()
        {
            return this.attribute.GetCurrentValue(this.info, this.target);
        }

        /// <summary>
        /// Passes conversion to the attribute, so how the string is handled depends on the option
        /// type.
        /// </summary>
        public void SetValue(string value)
        {
            this.attribute.SetStringValue(this.info, this.target, value);
        }

        public bool IsDelay()
        {
            return this.attribute.GetDelayFlag();
        }

        public virtual void PostApply()
        {
            this.attribute.PostApply(this.info, this.target);
        }

    }


}
