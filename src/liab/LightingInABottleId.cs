/*
 * Empty MonoBehaviour in the liab namespace with only a default constructor.
 */
using UnityEngine;

namespace liab
{
	public class LightingInABottleId : MonoBehaviour
	{
		public LightingInABottleId ()
		{
		}
	}
}
