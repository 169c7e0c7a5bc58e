/// <summary>
/// Holds a fixed center and an attracter; ComputeAttractedPoint passes both to the attracter,
/// center first, and returns its result.
/// </summary>
public class AttractionModifier<T>
{
    protected T _center;
    protected IAttracter<T, T> _attracter;

    public AttractionModifier(T center, IAttracter<T, T> attracter)
    {
        _center = center;
        _attracter = attracter;
    }

    public virtual T ComputeAttractedPoint(T point)
    {
        return _attracter.Attraction(_center, point);
    }
}
