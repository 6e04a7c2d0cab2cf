namespace Welririx.Billing
{
    /// <summary>
    /// Asset type of a service definition. Names for one asset type share its value.
    /// </summary>
    public enum ServiceDefinitionAssetType
    {
        None = 0,
        ServiceCounter = 2,
        Quantity = ServiceCounter,
        Container = 3,
        Garbage = Container,
        METER = 4,
        Meter = METER,
        METER_IRRIGATION = 5,
        WATER_METER_IRRIGATION = 6,
        IrrigationIMPROVED = 7,
        ScaleMeter = 8,
        CompoundMeter = 9
    }

    public enum ServiceDefinitionType
    {
        CHARGE = 0,
        CONSUMPTION = 1,
        DRAINAGE = 2
    }

    public enum ServiceDefinitionCategory
    {
        AddressBased = 0,
        AccountBased = 1
    }

    /// <summary>
    /// Use of a meter register by a service position (compound meters).
    /// </summary>
    public enum ServicePositionMeterRegUse
    {
        Single = 0,
        CompoundHigh = 1,
        CompoundLow = 2
    }
}
