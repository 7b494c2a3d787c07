using UnityEngine;
using System.Collections;

/// <summary>
/// The coin shop ("Coin"). GameMapManager builds the pack list (PaymentManager.initPayment) before
/// it opens this scene: one button per pack of ProductDataManager, fewest coins first, named after
/// its product id. A press buys the pack through PaymentManager and tells the result; the back
/// button returns to the map.
/// </summary>
public class CoinManager : MonoBehaviour
{
	static string SCENENAME_THIS = "Coin";
	static string SCENENAME_BACK = "GameMap";

	public UIButton BtnBack;
	public UIButton packButton;
	public GameObject Parent_;
	public SpriteText CoinText;

	/// 商品ボタンの間隔
	public Vector3 packSpace = new Vector3(0, -120, 0);

	void Start()
	{
		if(Application.loadedLevelName == SCENENAME_THIS){
			UIManager.instance.LockInput();
			StartCoroutine(_play());
		}
	}

	IEnumerator _play()
	{
		yield return StartCoroutine(GameManager.GetInstance().WaitingForFinishLoading());

		CoinText.Text = UserData.coinString;
		for(int i = 0; i < ProductDataManager.ProductDatas.Count; i++)
		{
			ProductData product = ProductDataManager.ProductDatas[i];
			UIButton btn = (UIButton)Instantiate(packButton);
			btn.name = product.productId;
			btn.transform.parent = Parent_.transform;
			btn.transform.localPosition = packSpace * i;
			btn.Text = product.title + "  " + product.price;
			btn.SetValueChangedDelegate(obj => _pushBtnPack(product));
		}
		BtnBack.SetValueChangedDelegate(obj => _pushBtnBack());

		UIManager.instance.UnlockInput();
	}

	void _pushBtnPack(ProductData product)
	{
		// 購入結果が返るまで入力を止める
		IndicatorManager.Instance.Create();
		PaymentManager.Instance.Purchase(product, delegate(PaymentError error) {
			IndicatorManager.Instance.Release();
			CoinText.Text = UserData.coinString;
			if(error == PaymentError.NONE)
				PopupManager.GetInstance().SetText("已购买" + product.num + "枚硬币。");
			else
				PopupManager.GetInstance().SetText("购买失败。(" + error + ")");
		});
	}

	void _pushBtnBack()
	{
		UIManager.instance.LockInput();
		BtnBack.controlIsEnabled = false;
		StartCoroutine(SceneLoadManager.GetInstance().ChangeScene(SCENENAME_BACK));
	}
}
