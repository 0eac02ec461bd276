/*
 * Destroys every active object with the chosen tag. When ownerCheck is set, only objects whose
 * Ownership component reports the selected owner are destroyed.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Destroys game objects")]
    public class DestroyGameObjects : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Tag)]
        public FsmString tag;

        /// <summary>
        /// When ownerCheck is true, an object without an Ownership component never passes and is
        /// kept.
        /// </summary>
        public FsmBool ownerCheck;
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum owner;

        public override void OnEnter()
        {
            DoIt();
            Finish();
        }

        void DoIt()
        {
			// Only active objects are returned here, so inactive ones with the tag survive.
			GameObject[] tagged = GameObject.FindGameObjectsWithTag(tag.Value);
			foreach (GameObject g in tagged) {
                var pass = true;
                if (ownerCheck.Value)
                {
                    // intially it does not pass
                    pass = false;
                    Ownership o = g.GetComponent<Ownership>();
                    // The FsmEnum value is cast back to Ownership.Owner and compared with the
                    // object's current owner.
                    if (o != null && o.GetOwner() == (Ownership.Owner)owner.Value)
                    {
                        pass = true;
                    }
                }
                if (pass)
                {
                    GameObject.Destroy(g);
                }
            }
        }
    }
}
