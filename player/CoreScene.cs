// The course app's scene.
static class CoreScene
{
    public static void Build(bool cards) { }
}
