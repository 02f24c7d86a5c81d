using System.Collections.Generic;
using System.Xml;
using GartaLin.Utils;

namespace GartaLin.Services {

    /**
     * A kind of event from achievements.xml, named after the event, with the names of its data in order:
     *   <schemes><scheme name="LEVEL_COMPLETE"><param name="level"/><param name="stars"/></scheme></schemes>
     * A rule of that scheme sets conditions as attributes named after those params:
     *   <rules><rule name="ac_gold" scheme="LEVEL_COMPLETE" stars="3" defaultCount="0"/></rules>
     */
    public class Scheme {

        List<string> m_Params = new List<string>();

        public Scheme(XmlNode node) {

            XmlNodeList list = node.SelectNodes("param");

            for (int i = 0; i < list.Count; i++) {
                // A param without a name still takes its slot, so later params keep their
                // positions in the event data.
                m_Params.Add(list[i].GetStringAttribute("name", string.Empty));
            }
        }

        /** The rule holds the values the rule node gives for this scheme's params; a param it leaves out matches anything. */
        public Rule CompileRule(XmlNode node, string name) {

            List<int>    indices = new List<int>();
            List<string> values  = new List<string>();

            // Index i is the param's position, which Rule uses to index the event data. In the
            // example, stars="3" gives index 1 with value "3". Other attributes count only if a
            // param has the same name.
            for (int i = 0; i < m_Params.Count; i++) {

                if (node.Attributes[m_Params[i]] != null) {
                    indices.Add(i);
                    values.Add(node.Attributes[m_Params[i]].Value);
                }
            }

            return new Rule(name, indices.ToArray(), values.ToArray());
        }
    }
}
