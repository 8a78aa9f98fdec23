/*
 * Fades out a found object. If the player's items hold it, Start adds it to the found objects;
 * Update then lowers its image alpha over one second and finally removes it from the items and
 * hides it. Otherwise the component disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoundObject : MonoBehaviour
{
	private const float FadeSeconds = 1f;

	private Image image;
	private float time;

	void Start()
	{
		if (!Player.player.items.Contains(gameObject))
		{
			enabled = false;
			return;
		}

		image = GetComponent<Image>();
		Player.player.foundobjects.Add(gameObject);
	}

	void Update()
	{
		time += Time.deltaTime;

		Color color = image.color;
		color.a = 1f - Mathf.Min(time / FadeSeconds, 1f);
		image.color = color;

		if (time >= FadeSeconds)
		{
			Player.player.items.Remove(gameObject);
			gameObject.SetActive(false);
		}
	}
}
