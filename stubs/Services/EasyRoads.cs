// Stand-in for the EasyRoads3D road tool (EasyRoads3Dv3): only the vegetation data type the game's
// hooks take as a parameter.

namespace EasyRoads3Dv3
{
    /// <summary>
    /// Vegetation data of one road section.
    /// </summary>
    public class ERVSData
    {
    }
}
