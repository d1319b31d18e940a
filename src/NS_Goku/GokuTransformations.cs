/*
 * Declares hair-style indexes, a pop-up text holder, and spirit bomb phases.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
	public enum EHairIndex
	{
		NORMAL,
		SSJ,
		SSJ3,
		UI,
		NONE,
		MAX_COUNT
	}

	internal struct PopUpText
	{
		public string TextToDisplay;
	}

	public enum SpiritBombSkillType
	{
		CREATE,
		EXPLODE,
		MAX
	}
}
