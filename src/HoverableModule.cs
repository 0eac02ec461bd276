/*
 * Builds hover text for a module on the same GameObject. The text holds its name and HP. Weapons
 * also get damage, accuracy and critical chance. A status line follows when present. The
 * ModuleData is looked up once through the static component cache. HoverableUIModule reuses this
 * text for UI elements.
 */
using System.Text;
using UnityEngine;

namespace SOLRETOR
{
    public class HoverableModule : Hoverable
    {
        ModuleData Module
        {
            get
            {
                return GetCachedComponent<ModuleData>(true);
            }
        }

        public override void UpdateHoverText()
        {
            var module = Module;
            // With no ModuleData attached, hoverText keeps its previous value.
            if (module == null)
                return;

            StringBuilder sb = new StringBuilder(module.displayName);

            sb.AppendFormat("\nHP: {0}/{1}", module.Health, module.MaxHealth);

            if (module.type == ModuleData.Type.Weapon)
            {
                WeaponModule weaponModule = module.Weapon;
                // Accuracy and critical chance are fractions shown as percentages. An accuracy of
                // 0.75 prints as "75%".
                sb.AppendFormat("\nDamage {0}\nAccuracy {1}%\nCritical chance {2}%", weaponModule.attack,
                    weaponModule.Accuracy*100, weaponModule.CritChance*100);
            }
            
            string statusString = Module.GetStatusString();
            if(!string.IsNullOrEmpty(statusString))
            {
                sb.Append('\n').Append(statusString);
            }
            

            hoverText = sb.ToString();
        }

        void AddResourceConsumerLines(StringBuilder sb, ResourceConsumer rc)
        {
            if(rc.fuelConsumptionSpeed != 0)
            {
                sb.AppendFormat("\nfuel consumed {0}/minute", rc.fuelConsumptionSpeed * 60);
            }
            
            if(rc.organicsConsumptionSpeed != 0)
            {
                sb.AppendFormat("\norganics consumed {0}/minute", rc.organicsConsumptionSpeed * 60);
            }
            
            if(rc.explosivesConsumptionSpeed != 0)
            {
                sb.AppendFormat("\nexplosives consumed {0}/minute", rc.explosivesConsumptionSpeed * 60);
            }
            
            if(rc.exoticsConsumptionSpeed != 0)
            {
                sb.AppendFormat("\nexotics consumed {0}/minute", rc.exoticsConsumptionSpeed * 60);
            }
            
            if(rc.syntheticsConsumptionSpeed != 0)
            {
                sb.AppendFormat("\nsynthetics consumed {0}/minute", rc.syntheticsConsumptionSpeed * 60);
            }
            
            if(rc.metalsConsumptionSpeed != 0)
            {
                sb.AppendFormat("\nmetals consumed {0}/minute", rc.metalsConsumptionSpeed * 60);
            }
        }
    }
}
