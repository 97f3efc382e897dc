/*
 * What a market item shows: a locked car with its unlock button, an unlocked car that can be
 * selected, or the selected car.
 */
public enum MarketItemState
{
    Locked,
    Unlocked,
    Selected
}
