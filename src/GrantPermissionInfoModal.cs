using UnityEngine;

// Tells why the game needs to write to storage; confirming asks the device
public class GrantPermissionInfoModal : BaseModal
{
    public override void Confirm()
    {
        base.Confirm();
        Grid.grantPermissionManager.DeviceRequestPermission();
        Close();
    }
}
