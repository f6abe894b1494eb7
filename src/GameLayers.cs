/// <summary>
/// The physics layers the game's scripts test, each with its number and its mask.
/// </summary>
public static class GameLayers
{
    public struct Layer
    {
        public readonly int Value;

        public Layer(int value)
        {
            Value = value;
        }

        public int Mask
        {
            get { return 1 << Value; }
        }
    }

    public static readonly Layer DefaultLayer = new Layer(0);
    public static readonly Layer CarsLayer = new Layer(8);
    public static readonly Layer EnemyCarsLayer = new Layer(9);
    public static readonly Layer UndestructableLayer = new Layer(10);
    public static readonly Layer TerrainLayer = new Layer(11);
    public static readonly Layer TerrainRampLayer = new Layer(12);
    public static readonly Layer TerrainWalkLayer = new Layer(15);
}
