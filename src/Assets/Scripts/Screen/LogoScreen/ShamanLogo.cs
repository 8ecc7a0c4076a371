/// <summary>
/// Default logo
/// </summary>
public class ShamanLogo : LogoScreen
{
    /// <summary>
    /// Awake
    /// </summary>
    public override void Awake()
    {
        // must be always first func

        base.Awake();
    }

    
}
