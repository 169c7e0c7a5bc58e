/*
 * Pulls an attracted point toward an attraction point; TDistance is how the two are measured apart.
 */
public interface IAttracter<TPoint, TDistance>
{
    TPoint Attraction(TPoint attractionPoint, TPoint attractedPoint);
    TDistance Distance(TPoint a, TPoint b);
}
