/*
 * Adds nothing to Item; its class name serves as its saved prefab name.
 */
namespace Water.Items
{
    public class TriangleStatic1 : Item
    {

    }
}
