namespace CustomMeetingRequest
{
  using AddinExpress.MSO;

  /// <summary>
  /// The add-in's item event sink: when the item it is connected to opens, that item goes to the
  /// module's ModifyNewMessage.
  /// </summary>
  public class OutlookItemEventsClass1 : ADXOutlookItemEvents
  {
    public OutlookItemEventsClass1(ADXAddinModule module) : base(module)
    {
    }

    public override void ProcessOpen()
    {
      (this.Module as AddinModule).ModifyNewMessage(this.ItemObj);
    }
  }
}
