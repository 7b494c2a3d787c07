using System;

/// <summary>
/// One in-app coin pack: built from the coin master, then refreshed with the store's price and
/// title once the store has answered.
/// </summary>
public class ProductData
{
    public string productId { get; private set; }
    public int num { get; private set; }
    public string title { get; private set; }
    public string price { get; private set; }

    public ProductData(CoinMaster inMaster)
    {
        productId = inMaster.product_id;
        num = inMaster.effect_value;
        title = inMaster.item_name;
        price = inMaster.price.ToString();
    }

    public void Update(StoreKitProduct inProduct)
    {
        title = inProduct.title;
        price = inProduct.formattedPrice;
    }
}
