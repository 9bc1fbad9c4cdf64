/// <summary>
/// Offer providers and video suppliers; VideoSupplier.Number equals 5, the count of names before
/// it.
/// </summary>
public enum OfferType
{
	SponsorPay,
	Flurry,
	Invalid
}

public enum VideoSupplier
{
	AdColony,
	AppCircle,
	Vungle,
	ApplifierImpact,
	Aarki,
	
	Number,
	Invalid
}
