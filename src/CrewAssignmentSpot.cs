using System;

namespace SOLRETOR
{
	/// <summary>
	/// Allows player interactions with this spot.
	/// 
	/// Controllers are children of fleet globe info, so they don't get reset when buying ships,
	/// but they should also be linked with the rest of the world, due to having interaction of their own.
	/// </summary>
	public class CrewAssignmentSpot : MonoBehaviourExtended
	{
		public Crewmember assignedCrewmember;

		public bool assignmentDoneFlag;

		public Crewmember.Anim crewAnim = Crewmember.Anim.StandWork;

		/// <summary>
		/// Trying to assign another crew to one controller will instantly remove the old crewmember from there.
		/// Method is needed, because you can't access the 'assignedCrewmember' from PlayMaker.
		/// </summary>
		public void UnassignCrew()
		{
			// Only clears this spot; the crewmember itself is not changed.
			if (assignedCrewmember != null)
				assignedCrewmember = null;
		}

		public static float SumCrewSkills(CrewAssignmentSpot[] spots, Func<Crewmember, float> crewGetSkillFunc)
		{
			float crewSum = 0;

			// Every array entry must be non-null; spots with no crew add nothing, so an empty
			// array sums to 0.
			foreach (CrewAssignmentSpot cs in spots)
				if (cs.assignedCrewmember != null)
					crewSum += crewGetSkillFunc(cs.assignedCrewmember);

			return crewSum;
		}

		public static int CountCrew(CrewAssignmentSpot[] spots)
		{
			int crewCount = 0;

			for (int i = 0; i < spots.Length; i++)
				if (spots[i].assignedCrewmember != null)
					crewCount++;

			return crewCount;
		}
	}
}
