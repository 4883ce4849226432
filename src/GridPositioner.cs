/// <summary>
/// Lays out one formation line of the 3D team: the players added to it are placed in a row.
/// </summary>
public class GridPositioner : UIGrid
{
}
