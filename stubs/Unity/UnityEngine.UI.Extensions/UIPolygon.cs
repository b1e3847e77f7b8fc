// Stand-in for Unity UI Extensions (UIPolygon only): a polygon graphic whose vertices lie at the given fractions of its radius; nothing is drawn here.
namespace UnityEngine.UI.Extensions
{
    public class UIPolygon : MaskableGraphic
    {
        /// <summary>Each vertex's distance from the centre, as a fraction of the radius.</summary>
        public float[] VerticesDistances = new float[0];
    }
}
