namespace AlmeTro.Currency
{
    // A delegate event that updates systems of our wallet's state.
    public delegate void WalletSystemCurrencyHandle(Currencies currency, int value);
}
