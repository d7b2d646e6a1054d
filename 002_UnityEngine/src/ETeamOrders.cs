/// <summary>
/// Two byte team-order values, with Race at zero as the default value.
/// </summary>
public enum ETeamOrders : byte
{
    Race,
    AllowPast
}
