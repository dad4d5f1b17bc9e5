/// <summary>
/// Parcel handling choice declared outside any namespace; NA is the zero default.
/// </summary>
public enum ParcelHandlingMethodEnum
{
    NA,
    SELFPICKUP,
    DELIVERY,
}
