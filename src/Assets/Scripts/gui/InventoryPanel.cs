/// <summary>
/// The inventory panel
/// </summary>
public class InventoryPanel : GenericPanel<InventoryPanel>
{
}
