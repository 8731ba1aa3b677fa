namespace welviRel
{
    /// <summary>
    /// How long to wait before asking again for push notifications. The values are consecutive in
    /// this order, and IC moves to the next one by adding 1.
    /// </summary>
    public enum PushNotificationNagTimerStage
    {
        Day = 0,
        Week,
        Month,
        ThreeMonths,
        ForgetIt
    }
}
