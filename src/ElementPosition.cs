/*
 * Pairs an element number with two distances; calculateScore adds them into score.
 */
using UnityEngine;

public class ElementPosition
{
	public int elementNum = -1;

	public float distanceAlongAxisOfMovement = 9999f;

	public float alignDistance = 9999f;

	public float score;

	public ElementPosition(int num, float dist, float tieBreakerDist)
	{
		elementNum = num;
		distanceAlongAxisOfMovement = dist;
		alignDistance = tieBreakerDist;
	}

	public float calculateScore()
	{
		// For example, dist 3 and align 2 give 5; score stays 0 until this runs.
		score = distanceAlongAxisOfMovement + alignDistance;

		return score;
	}
}
