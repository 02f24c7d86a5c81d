/*
 * A UI button that acts as an IHintable so the shared hint system can describe it. Its header,
 * icon and price are set from outside, and nearly every other hint getter returns null or an empty
 * array. Pointer enter publishes a ShowHintCmd with the description, header, stack, will-produce
 * and produce flags all turned off, and pointer exit publishes the matching HideHintCmd.
 */
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GartaLin.Interfaces;
using GartaLin.Classes;
using UniRx;

namespace GartaLin.Components
{
    public class UIAlchemyButton : uFrameComponent, IPointerEnterHandler, IPointerExitHandler, IHintable
    {
        public string       header;
        /// <summary>
        /// Starts as an empty array so the hint never sees null before SetPrice runs; SetPrice
        /// stores the caller's array reference.
        /// </summary>
        private Resource[]  price   = new Resource[] {};
        private Resource[]  produce = new Resource[] {};

        public string GetDescription()
        {
            return null;
        }

        public string GetHeader()
        {
            // An empty header returns null instead of translating an empty key.
            if (string.IsNullOrEmpty(header)) {
                return null;
            }
            return TR._(header);
        }

        public Vector3 GetHintPosition()
        {
            return transform.position;
        }

        public Resource[] GetProduce()
        {
            return produce;
        }

        public string GetProduceString()
        {
            return null;
        }

        public Vector3 GetProgressBarPosition()
        {
            return Vector3.zero;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public void SetHeader(string buttonHeader)
        {
            header = buttonHeader;
        }

        /// <summary>
        /// The price set through SetPrice is what the hint system receives as the requirement.
        /// </summary>
        public Resource[] GetRequire()
        {
            return price;
        }

        public string GetRequireString()
        {
            return null;
        }

        /// <summary>
        /// A fresh empty array on each call, so callers never share or modify a common instance.
        /// </summary>
        public Resource[] GetStack()
        {
            return new Resource[] {};
        }

        public string GetStackString()
        {
            return null;
        }

        public Resource[] GetWillProduce()
        {
            return new Resource[] {};
        }

        public void SetIcon(Sprite icon)
        {
            // The icon Image is expected on the first child; a button with no children throws
            // here.
            transform.GetChild(0).GetComponent<Image>().sprite = icon;
        }

        public string GetWillProduceString()
        {
            return null;
        }

        public WorkerEntity.eWorkerType GetWorkerType()
        {
            // Always reports the plain worker type, since the button has no worker of its own.
            return WorkerEntity.eWorkerType.WORKER;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Every section flag set here is false; any flag not listed keeps the default of
            // ShowHintCmd.
            this.Publish(new ShowHintCmd
                         {
                             target        = this,
                             showDescription= false,
                             showHeader = false,
                             showStack = false,
                             showWillProduce = false,
                             showProduce = false
                         });
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.Publish(new HideHintCmd
                         {
                             target = this
                         });
        }

        public void SetPrice(Resource[] price)
        {
            this.price = price;
        }
    }
}
