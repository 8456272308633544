/*
 * Serializable record of two integer prices for one UltraType.
 */
using System;

[Serializable]
public class UltraPrice {
    public UltraType ultraType;
    public int priceM;
    public int priceW;
}
