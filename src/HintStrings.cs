/*
 * Lists gameplay hints, each member's text held in a Header attribute rather than in code.
 */
using UnityEngine;

public enum HintStrings
{
	[Header("Rifles are faster, Snipers hit harder!")]
	a = 0,
	[Header("Do more damage - get more XP!")]
	b,
	[Header("The daily challenge costs 0 energy!")]
	c,
	[Header("Free energy refill when you level up!")]
	d,
	[Header("Daily reward gives double XP!")]
	e,
	[Header("Play daily for the best rewards!")]
	f,
	[Header("A clean kill will not start the timer!")]
	g,



	/// <summary>
	/// COUNT is 7, one past hint g.
	/// </summary>
	COUNT
};
