/*
 * Wraps one Java product object handed over by the payment listener and reads every field through
 * JNI on each call, with nothing cached.
 */
using System;
using UnityEngine;

namespace TalteRix
{
    public class BrabevoPayProduct
    {
        private AndroidJavaObject androidProduct;

        public BrabevoPayProduct(AndroidJavaObject product)
        {
            androidProduct = product;
        }

        public int GetProductId()
        {
            // getProductId returns a boxed Java Integer, so a second intValue call unboxes it;
            // GetAmount does the same.
            AndroidJavaObject integer = androidProduct.Call<AndroidJavaObject>("getProductId");
            return integer.Call<int>("intValue");
        }

        public String GetName()
        {
            return androidProduct.Call<String>("getName");
        }

        public int GetAmount()
        {
            AndroidJavaObject integer = androidProduct.Call<AndroidJavaObject>("getAmount");
            return integer.Call<int>("intValue");
        }

        public String GetDesc()
        {
            // Description text comes from the Java getter named getDetail.
            return androidProduct.Call<String>("getDetail");
        }

        public String GetItem()
        {
            return androidProduct.Call<String>("getItem");
        }

    }
}
