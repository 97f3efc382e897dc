/*
 * Plays the new-best animation when a collider tagged Car enters this line's trigger.
 */
using UnityEngine;

public class HighScoreLine : MonoBehaviour
{
	[SerializeField]
	private Animator highscoreAnimator;

	private void OnTriggerEnter2D(Collider2D other)
	{
		// Other colliders crossing the line are ignored.
		if (other.gameObject.CompareTag("Car"))
		{
			StartAnimation();
		}
	}

	private void StartAnimation()
	{
		highscoreAnimator.SetTrigger("NewBest");
	}
}
