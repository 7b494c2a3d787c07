// Buying coins: the map's coin button lists the packs of the coin master in the Coin scene
// (PaymentManager, ProductDataManager, CoinManager); the store stand-in takes no payment unless a
// test sets it paid, when NwPayment posts the receipt and the server's coin total is kept.
using System.Linq;
using UnityEngine;
using Xunit;

public class CoinTests : GameTest
{
	void OpenShop()
	{
		Boot();
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
		session.Tap("btnStart");
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap" && !UIManager.instance.IsLocked, 600));
		Assert.Equal("tapped btnCoin", session.Tap("btnCoin"));
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "Coin" && !UIManager.instance.IsLocked, 600));
	}


	static string PopupText()
	{
		GameObject window = GameObject.Find("PopupText(Clone)");
		return window == null ? null : ((SpriteText)window.GetComponentInChildren(typeof(SpriteText))).Text;
	}

	[Fact]
	public void TheStoreTakesNoPaymentAndTheShopGoesBackToTheMap()
	{
		OpenShop();
		Assert.Equal(new[] { "100 coins  1", "550 coins  5", "1200 coins  10" },
			new[] { "coin_pack_100", "coin_pack_550", "coin_pack_1200" }.Select(n => ((UIButton)Host.Session.Control(n)).Text));

		session.Tap("coin_pack_100");
		Assert.True(session.FramesUntil(() => PopupText() != null, 60));
		Assert.Equal("购买失败。(CANNOT_PAYMENT)", PopupText());
		Assert.Equal(0, UserData.coin);
		session.Frames(20);
		session.Tap("PopupText(Clone)/ButtonYes");
		session.Tap("BtnBack");
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap", 300));
		Assert.DoesNotContain("/payment/ios", session.Server.Received);
	}

	[Fact]
	public void APaidPurchasePostsTheReceiptAndKeepsTheServersCoins()
	{
		OpenShop();
		StoreKitBinding.Paid = true;
		try
		{
			session.Tap("coin_pack_550");
			Assert.True(session.FramesUntil(() => PopupText() != null));
		}
		finally { StoreKitBinding.Paid = false; }
		Assert.Equal("已购买550枚硬币。", PopupText());
		Assert.Contains("/payment/ios", session.Server.Received);
		Assert.Equal(550, UserData.coin);
		Assert.Equal("550 枚", GameObject.Find("Coin/CoinText").GetComponent<SpriteText>().Text);

		Restart();
		Assert.Equal(550, UserData.coin);
	}
}
