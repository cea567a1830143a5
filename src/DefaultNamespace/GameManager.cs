/*
 * Holds a static Gold value, an IntStats built from 0, 0 and int.MaxValue.
 */
using Attributes;
using UnityEngine;
using Utility;

namespace DefaultNamespace
{
	public class GameManager : MonoSingleton<GameManager>
	{
		public static IntStats Gold = new(0, 0, int.MaxValue);

	}

}
