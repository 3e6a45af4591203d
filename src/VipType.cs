/// <summary>
/// The boost offers of Popup_Vip. Each value is the ad placement id reported to the server for
/// that offer (the offline popup reports 4 and the double-earn view 5).
/// </summary>
public enum VipType
{
    Bus = 1,
    VipCar = 2,
    CashSpeed = 3,
    Tuhao = 6
}
