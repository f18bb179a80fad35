/// <summary>
/// Tile flags stored in bits 24 to 26, which combine for flipping on either axis and a quarter-turn
/// rotation.
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
  // bits 24 to 31 are reserved for internal use
  None = 0,
  FlipX     = 1 << 24,
  FlipY     = 1 << 25,
  Rot90     = 1 << 26,
}
