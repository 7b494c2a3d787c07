/*
 * Reference-counted loading spinner: the first Create shows the indicator sprite, starts rotating
 * it and locks UI input, and only the Release that takes the count from one to zero hides it and
 * unlocks.
 */
using UnityEngine;

public class IndicatorManager : MonoBehaviour
{
  public SimpleSprite indicator;

  static public IndicatorManager Instance{ get; private set; }

  private int counter;
  private bool isLoading;
  private float euler;

  void Awake()
  {
    Instance = this;
    counter = 0;
    isLoading = false;
  }

  void Start()
  {
    indicator.SetUVs(new Rect(0, 0, 1, 1));
  }

  void LateUpdate()
  {
    if (!isLoading) { return; }

    indicator.transform.SetRotationZ(euler);
    euler += Time.deltaTime * 100;
  }

  public void Create()
  {
    if (counter <= 0)
    {
      indicator.renderer.enabled = true;
      isLoading = true;
      UIManager.instance.LockInput();
    }
    ++counter;
  }

  public void Release()
  {
    // Release calls at zero are ignored, so the count never goes negative.
    if (counter > 0)
    {
      if (counter == 1)
      {
        indicator.renderer.enabled = false;
        isLoading = false;
        UIManager.instance.UnlockInput();
      }

      --counter;
    }
  }
}
