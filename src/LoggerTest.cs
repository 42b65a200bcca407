/*
 * Empty MonoBehaviour with only a default constructor and no state or behaviour.
 */
using UnityEngine;

public class LoggerTest : MonoBehaviour
{
	public LoggerTest ()
	{
	}
}
