// The hub's scene.
static class HubScene
{
    public static void Build() { }
}
