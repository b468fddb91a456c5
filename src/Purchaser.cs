using System.Collections.Generic;
using UnityEngine;

namespace CompleteProject
{
    public class Purchaser : MonoBehaviour
    {
        public List<string> productsIDS = new List<string>();
        public newStoreScript storeScript;

        public void initINAPP()
        {
        }

        public void loadItemsData()
        {
        }

        public void BuyProductID(string productId)
        {
        }
    }
}
