/*
 * Briefly tints an Image toward color and back: the weight follows sin(pi*t/time), so with time 1
 * it peaks at full color at 0.5 s and is back to white at 1 s. Change does nothing when no Image
 * was found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChangeColor : MonoBehaviour
{
  public float time;
  public Color color;
  private Image image;

  private void Start()
  {
    this.image = this.GetComponent<Image>();
  }

  public void Change()
  {
    if (!this.image)
      return;
    this.StartCoroutine(this.IChange());
  }

  private IEnumerator IChange()
  {
    float t = 0.0f;
    while ((double) t < (double) this.time)
    {
      t += Time.deltaTime;
      float weight = Mathf.Sin(t / this.time * 3.141593f);
      this.image.color = Color.white * (1f - weight) + this.color * weight;
      yield return new WaitForFixedUpdate();
    }
  }
}
