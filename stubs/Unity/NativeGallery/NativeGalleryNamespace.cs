// Stand-in for NativeGallery: the app only names its namespace NativeGalleryNamespace in a using line and calls nothing in it.
namespace NativeGalleryNamespace
{
    internal static class NamespaceHolder { }
}
