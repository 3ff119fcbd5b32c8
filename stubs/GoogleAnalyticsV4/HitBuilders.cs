// Stand-in for the GAv4 hit builders. Plain: each setter hands back its builder; nothing is sent.
public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    /// <summary>
    /// Each setter in these builders ignores its value and only hands back the builder, unlike the
    /// GAv4 builders, which store the value for the hit they build.
    /// </summary>
    public T SetCustomDimension(int index, string value) { return (T)this; }
    public T SetCampaignSource(string value) { return (T)this; }
    public T SetCampaignMedium(string value) { return (T)this; }
    public T SetCampaignID(string value) { return (T)this; }
    public T SetCampaignName(string value) { return (T)this; }
    public T SetCampaignKeyword(string value) { return (T)this; }
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
    public AppViewHitBuilder SetScreenName(string value) { return this; }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    public EventHitBuilder SetEventCategory(string value) { return this; }
    public EventHitBuilder SetEventAction(string value) { return this; }
    public EventHitBuilder SetEventLabel(string value) { return this; }
    public EventHitBuilder SetEventValue(long value) { return this; }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
    public TimingHitBuilder SetTimingCategory(string value) { return this; }
    public TimingHitBuilder SetTimingName(string value) { return this; }
    public TimingHitBuilder SetTimingLabel(string value) { return this; }
    public TimingHitBuilder SetTimingInterval(long value) { return this; }
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
    public TransactionHitBuilder SetTransactionID(string value) { return this; }
    public TransactionHitBuilder SetAffiliation(string value) { return this; }
    public TransactionHitBuilder SetRevenue(double value) { return this; }
    public TransactionHitBuilder SetTax(double value) { return this; }
    public TransactionHitBuilder SetShipping(double value) { return this; }
    public TransactionHitBuilder SetCurrencyCode(string value) { return this; }
}
