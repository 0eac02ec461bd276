/*
 * UI hover text that copies the text of the HoverableModule given through SetDataSource. It
 * refreshes that module's text first.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class HoverableUIModule : HoverableUI
    {
        public override void UpdateHoverText()
        {
            // Until SetDataSource is called, hoverText stays unchanged.
            if (module == null)
            {
                return;
            }

            module.UpdateHoverText();
            hoverText = module.hoverText;
        }

        HoverableModule module;
        public void SetDataSource(HoverableModule m)
        {
            module = m;
        }
    }
}
