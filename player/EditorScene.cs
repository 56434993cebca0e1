// The question editor's scene.
static class EditorScene
{
    public static void Build() { }
}
