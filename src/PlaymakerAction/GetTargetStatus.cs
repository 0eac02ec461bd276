/*
 * Reports the health of a target object into an FSM int. It looks in turn for ModuleData,
 * Crewmember and Door and takes the first one found. It runs on entry and, with everyFrame, each
 * update.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetTargetStatus : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(ModuleData))]
        public FsmOwnerDefault gameObject;
        [UIHint(UIHint.Variable)]
        public FsmInt storeHealth;
        
        public bool everyFrame;
        
        public override void OnEnter()
        {
            Do();
            
            if (!everyFrame)
                Finish();
        }
        
        public override void OnUpdate()
        {
            Do();
        }

        void Do()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            // A missing target finishes the action even when everyFrame is set, so it stops
            // updating until the state is entered again.
            if (go == null)
            {
                Finish();
                return;
            }
            
            // This order decides whose health is reported when an object carries several of these
            // components.
            var mo = go.GetComponent<ModuleData>();
            if (mo != null)
            {
                storeHealth.Value = mo.health;
                return;
            }

            var cr = go.GetComponent<Crewmember>();
            if (cr != null)
            {
                storeHealth.Value = cr.health;
                return;
            }

            // If none of the three is present, storeHealth keeps its previous value.
            var door = go.GetComponent<Door>();
            if (door != null)
            {
                storeHealth.Value = door.Health;
                return;
            }
        }
    }
}
