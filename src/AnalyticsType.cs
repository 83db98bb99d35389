/// <summary>
/// Analytics back ends as values 1, 2, 4 and 8, which are distinct bits that can be OR-ed together,
/// with 0 for unknown.
/// </summary>
public enum AnalyticsType
{
    AT_UNKNOWN = 0,
    AT_FLURRY = 1,
    AT_NATIVE = 2,
    AT_GOOGLE = 4,
    AT_QUANTCAST = 8
}
