/*
 * A curved road piece that places the high score line and a run of rubies along its arc, with a
 * mirrored variant.
 */
using UnityEngine;

public class FullTurnRoad : RoadTurn
{
	public override RoadTypes GetRoadType() => isFlipped ? RoadTypes.LeftFullTurn : RoadTypes.RightFullTurn;

	public override void ShowHighScoreLine(HighScoreLine line)
	{
		line.gameObject.SetActive(true);
		line.transform.rotation = transform.rotation;
		line.transform.position = transform.position;
		line.transform.RotateAround(GetPivotPoint().position, Vector3.forward, 70 * (transform.localScale.x < 0 ? 1 : -1));
	}

	public override void ShowRubies(int count)
	{
		const float angleDifference = 10;
		const float radius = 3.305f;
		// Keeps every ruby angle within -90..80 degrees. For count 3 the draw is from 20..170; a
		// draw of 20 gives a start of -70, then -80 and -90.
		var startingAngle = Mathf.Max(Random.Range((count - 1) * angleDifference, 170), 5) - 90;

		for (var i = 0; i < count; i++)
		{
			// Points lie on a circle of the base radius centred at (radius, 0): angle 0 gives (0,
			// radius) and -90 gives (2·radius, 0).
			var x = radius - radius * Mathf.Sin(Mathf.Deg2Rad * startingAngle);
			var y = radius * Mathf.Cos(Mathf.Deg2Rad * startingAngle);
			SpawnRuby(new Vector3(x, y, 0));
			startingAngle -= angleDifference;
		}
	}

	public override float GetBaseRadius() => 3.305f;
}
