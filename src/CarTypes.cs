/*
 * Car looks that need their own handling (market auras and images, VIP unlock rules).
 */
public enum CarTypes
{
    NormalCar,
    NeonCar,
    LightningCar,
    PinkCar,
    RetroCar,
    RainbowCar
}
