/*
 * Loads achievement schemes, rules, timers and resets from an XML file at setup, then turns
 * incoming counter events into counter changes and unlocks achievements whose counters reach their
 * thresholds. An event name selects a scheme; each rule of that scheme checks the event data, and
 * a passing rule bumps its own counter, pushes its timers and zeroes its reset list. Every counter
 * change publishes AchievementUpdateEvent, which re-runs CheckAchievements against the current
 * profile. Update ticks all timers about once per second.
 */
using UnityEngine;
using GartaLin.Utils;
using System.Collections.Generic;
using uFrame.Kernel;
using System.Xml;
using UniRx;

namespace GartaLin.Services {
    class AchievementService : SystemServiceMonoBehavior {

        /** Данные */
        XmlDocument m_Document;

        /** Секундомер для таймеров */
        float       m_TimersUpdate      = 1f;
        /// <summary>
        /// Interval in seconds between timer updates; m_TimersUpdate counts down from it in Update.
        /// </summary>
        float       m_TimersUpdateMax   = 1f;

        /** Счётчики, которые нужно сбросить при срабатывании схемы */
        Dictionary<string, List<string>>    m_Reseters      = new Dictionary<string, List<string>>();

        /** Список всех таймеров */
        List<RuleTimer>                     m_AllTimers     = new List<RuleTimer>(); 

        /** Таймеры */
        Dictionary<string, List<RuleTimer>> m_Timers        = new Dictionary<string, List<RuleTimer>>();

        /** Счётчики */
        Dictionary<string, int>             m_Counters      = new Dictionary<string, int>();

        /** Сопоставление схемы и правил */
        Dictionary<string, List<Rule>>      m_SchemeToRules = new Dictionary<string, List<Rule>>();

        /** Правила */
        Dictionary<string, Rule>            m_Rules         = new Dictionary<string, Rule> ();

        /** Схемы */
        Dictionary<string, Scheme>          m_Schemes       = new Dictionary<string, Scheme> ();

        public override void Setup() {
            base.Setup();

            m_Document          = new XmlDocument();
            m_Document.Load(PathUtils.GetPath("achievements.xml"));

            // Order matters: rules look up their scheme by name, timers attach to lists keyed by
            // rule name, and both indexers throw KeyNotFoundException if the earlier loader has
            // not filled them.
            LoadSchemes();
            LoadRules();
            LoadTimers();
            LoadReseters();

            // The event's count is passed as the single element of the data array that each rule's
            // CheckEvent receives.
            OnEvent<AchievementCounterEvent>().Subscribe(e => ProcessEvent(e.ev, new object[] { e.count }));
            OnEvent<AchievementUpdateEvent>().Subscribe(e => CheckAchievements());
        }

        /** Unlocks, once a profile, each achievement whose counter reached its count (<achievement name counter count/> in achievements.xml). */
        public void CheckAchievements() {

            // With no current profile the loop still runs, but nothing is unlocked.
            var profile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(false);

            foreach (XmlNode node in m_Document.DocumentElement.SelectNodes("achievement")) {

                string name = node.GetStringAttribute("name", string.Empty);

                // The counter attribute defaults to the achievement's own name and count defaults
                // to 1, so <achievement name="a" count="3"/> unlocks once counter "a" reaches 3.
                // Unknown counters read as 0, and a non-numeric count makes int.Parse throw.
                if (profile != null && !profile.IsAchievementUnlocked(name) && GetCount(node.GetStringAttribute("counter", name)) >= int.Parse(node.GetStringAttribute("count", "1"))) {
                    profile.UnlockAchievement(name);
                    // The profile is saved after each single unlock, so one check can save several
                    // times.
                    GartaLin.Classes.UserProfileManager.GetInstance().Save();
                    Publish(new AchievementUnlockedEvent { name = name });
                }
            }
        }

        public void Update() {

            m_TimersUpdate -= Time.deltaTime;
            
            if (m_TimersUpdate <= 0) {
                
                // The timer is reset to the full interval, not reduced by the overshoot, so a 1.2
                // s frame fires once and drops the extra 0.2 s.
                m_TimersUpdate = m_TimersUpdateMax;
                
                for (int i = 0; i < m_AllTimers.Count; i++) {
                    m_AllTimers[i].Update();
                }
            }
        }

        public void LoadReseters() {

            XmlNodeList list = m_Document.DocumentElement.SelectNodes("resets/reset");

            for (int i = 0; i < list.Count; i++) {
                
                string ruleName         = list[i].GetStringAttribute("rule", string.Empty);
                List<string> subrules   = new List<string>();
                
                XmlNodeList subs = list[i].SelectNodes("counter");

                for (int j = 0; j < subs.Count; j++) {
                    subrules.Add (subs[j].GetStringAttribute("name", string.Empty));
                }

                // A rule listed in two reset entries makes Add throw on the duplicate key.
                m_Reseters.Add (ruleName, subrules);
            }
        }

        public void LoadSchemes() {

            XmlNodeList list = m_Document.DocumentElement.SelectNodes("schemes/scheme");

            for (int i = 0; i < list.Count; i++) {
                
                string name     = list[i].GetStringAttribute("name", string.Empty);
                Scheme scheme   = new Scheme(list[i]);

                // Each scheme gets an empty rule list here, so LoadRules can append to it by
                // scheme name.
                m_Schemes.Add(name, scheme);
                m_SchemeToRules.Add(name, new List<Rule>());
            }
        }

        public void LoadRules() {
            
            XmlNodeList list = m_Document.DocumentElement.SelectNodes("rules/rule");
            
            for (int i = 0; i < list.Count; i++) {
                
                string name             = list[i].GetStringAttribute("name", string.Empty);
                string schemeName       = list[i].GetStringAttribute("scheme", string.Empty);
                string defaultCount     = list[i].GetStringAttribute("defaultCount", string.Empty);

                Scheme scheme   = m_Schemes [schemeName];
                Rule rule       = scheme.CompileRule (list[i], name);

                m_Rules.Add(name, rule);
                m_SchemeToRules[schemeName].Add (rule);                
                
                // An existing counter keeps its value; otherwise defaultCount seeds it, e.g.
                // defaultCount="5" starts the counter at 5 rather than 0.
                if (!m_Counters.ContainsKey (name)) {

                    if (!string.IsNullOrEmpty(defaultCount)) {
                        m_Counters.Add (name, int.Parse(defaultCount));
                    } else {
                        m_Counters.Add (name, 0);
                    }
                }
                
                // Every rule gets a timer list, possibly empty, so ProcessEvent can index m_Timers
                // by any rule name without a check.
                m_Timers.Add(name, new List<RuleTimer>());
            }
        }

        public void LoadTimers() {
            
            XmlNodeList list = m_Document.DocumentElement.SelectNodes("timers/timer");
            
            for (int i = 0; i < list.Count; i++) {
                
                string name     = list[i].GetStringAttribute("name", string.Empty);
                string rule     = list[i].GetStringAttribute ("rule", string.Empty);
                string timeout  = list[i].GetStringAttribute ("timeout", string.Empty);
                string count    = list[i].GetStringAttribute ("count", string.Empty);

                // The timeout attribute is scaled by 1000 before reaching the timer, e.g.
                // timeout="60" passes 60000.
                RuleTimer timer = new RuleTimer (name, long.Parse (timeout) * 1000, int.Parse (count));

                // The named rule must already be loaded, otherwise this indexer throws.
                m_Timers [rule].Add (timer);
                m_AllTimers.Add (timer);

                // The timer's own counter is keyed by the timer name and grows when Push returns
                // true.
                if (!m_Counters.ContainsKey (name)) {
                    m_Counters.Add (name, 0);
                }
            }
        }

        /** Обрабатываем событие */
        public void ProcessEvent(string eventName, object[] data) {

            // The event name is matched against scheme names, not rule names; events with no
            // matching scheme are ignored.
            if (m_SchemeToRules.ContainsKey(eventName)) {

                List<Rule>  rules = m_SchemeToRules[eventName];

                for (int i = 0; i < rules.Count; i++) {

                    /** Вытаскиваем правило по имени и схеме */
                    if (rules[i].CheckEvent(data)) {

                        m_Counters[rules[i].name]++;

                        for (int j = 0; j < m_Timers[rules[i].name].Count; j++) {

                            // A timer whose Push returns true increments the counter named after
                            // that timer.
                            if (m_Timers[rules[i].name][j].Push()) {
                                m_Counters[m_Timers[rules[i].name][j].name]++;
                            }
                        }

                        // Resets run after the increments, so a rule that lists its own or its
                        // timer's counter leaves that counter at 0.
                        if (m_Reseters.ContainsKey(rules[i].name)) {

                            for (int j = 0; j < m_Reseters[rules[i].name].Count; j++) {

                                m_Counters[m_Reseters[rules[i].name][j]] = 0;
                            }
                        }

                        // One update is published per passing rule, so an event matching three
                        // rules triggers three achievement checks.
                        Publish(new AchievementUpdateEvent());
                    }
                }
            }
        }

        public bool IsTimer(string ev) {

            for (int i = 0; i < m_AllTimers.Count; i++) {

                if (m_AllTimers [i].name == ev) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 0 both for an unknown timer name and for a timer reporting 0 seconds.
        /// </summary>
        public int GetTimerSeconds(string ev) {

            for (int i = 0; i < m_AllTimers.Count; i++) {
                
                if (m_AllTimers [i].name == ev) {
                    return m_AllTimers [i].GetSeconds();
                }
            }
            
            return 0;
        }

        public int GetTimerCount(string ev) {
            
            for (int i = 0; i < m_AllTimers.Count; i++) {
                
                if (m_AllTimers [i].name == ev) {
                    return m_AllTimers [i].GetCount();
                }
            }
            
            return 0;
        }

        public int GetCount(string ev) {

            int val = 0;
            // TryGetValue leaves val at 0 for a missing key, so unknown counters read as 0.
            m_Counters.TryGetValue (ev, out val);
            
            return val;
        }

        public void SetRealtimeCounter (string counter, int value) {

            // Creates the counter if it is missing, otherwise overwrites it.
            m_Counters [counter] = value;

            Publish (new AchievementUpdateEvent());
        }

        public void IncreaseRealtimeCounter(string counter, int value) {

            if (!m_Counters.ContainsKey(counter)) {
                m_Counters[counter] = 0;
            }            

            // A negative value decreases the counter.
            m_Counters [counter] += value;
            
            Publish (new AchievementUpdateEvent());
        }
    }
}
