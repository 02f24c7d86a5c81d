using System;
using System.Globalization;

namespace GartaLin.Services {

    /** An achievement counter's rule: counts the events of its scheme whose data match its values (see Scheme). */
    public class Rule {

        public string name;

        int[]    m_Indices;
        string[] m_Values;

        public Rule(string name, int[] indices, string[] values) {
            this.name = name;
            m_Indices = indices;
            m_Values  = values;
        }

        /// <summary>
        /// Matches when each indexed datum, as invariant-culture text, equals its value. With no
        /// conditions, any data matches, even null; a short array fails.
        /// </summary>
        public bool CheckEvent(object[] data) {

            for (int i = 0; i < m_Indices.Length; i++) {

                if (data == null || m_Indices[i] >= data.Length) {
                    return false;
                }

                // Invariant culture makes a value such as 1.5 compare as "1.5" whatever the device
                // locale.
                if (Convert.ToString(data[m_Indices[i]], CultureInfo.InvariantCulture) != m_Values[i]) {
                    return false;
                }
            }

            return true;
        }
    }
}
