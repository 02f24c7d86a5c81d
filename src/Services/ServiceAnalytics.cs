/*
 * Forwards SendAnalyticsEvent messages to Unity Analytics as custom events, using the name alone
 * or the name plus the parameter dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using UnityEngine.Analytics;

namespace GartaLin.Services
{
    public class SendAnalyticsEvent
    {
        public string name;
        public IDictionary<string,object> parameters;
    }

    public class ServiceAnalytics : uFrame.Kernel.SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            base.Setup();

            // Subscribe on commands and events
            this.OnEvent<SendAnalyticsEvent>().Subscribe(x => {
                // A null dictionary selects the name-only CustomEvent overload.
                if (x.parameters == null)
                {
                    Analytics.CustomEvent(x.name);
                }
                else
                {
                    Analytics.CustomEvent(x.name, x.parameters);
                }
            });
        }
    }
}
