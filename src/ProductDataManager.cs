/*
 * Builds a static list of coin packs from master records, sorted by coin count ascending, then
 * overwrites the title and price of entries whose product id matches a store product.
 * CreateProductList must run first, because the list is null until then.
 */
using System;
using System.Collections.Generic;

public class ProductDataManager
{
    public static List<ProductData> ProductDatas { get; private set; }

    public static void CreateProductList(CoinMaster[] listDatas)
    {
        ProductDatas = new List<ProductData>();

        foreach (var elem in listDatas)
        {
            ProductDatas.Add(new ProductData(elem));
        }

        // The comparer is created once and reused on later calls.
        if(sortClass == null)
            sortClass = new ProductSortClass();

        ProductDatas.Sort(sortClass);
    }

    public static void UpdateProductList(List<StoreKitProduct> productLists)
    {
        foreach (var data in productLists)
        {
            foreach (var product in ProductDatas)
            {
                // Store products with no matching id are skipped, and break stops at the first
                // match.
                if(product.productId == data.productIdentifier)
                {
                    product.Update(data);
                    break;
                }
            }
        }
    }

    private static ProductSortClass sortClass;

    public class ProductSortClass : IComparer<ProductData>
    {
        public virtual int Compare(ProductData dataA, ProductData dataB)
        {
            if (dataA.num < dataB.num)
                return -1;
            return dataA.num > dataB.num ? 1 : 0;
        }
    }
}
