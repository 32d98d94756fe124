// Stand-in for the NativeGallery plug-in (the device's picture gallery): hands back the file named
// by NATIVE_GALLERY_PICK as the user's pick, or null when it is unset (the user cancels).
using System;

public static class NativeGallery
{
    public enum Permission { Denied, Granted, ShouldAsk }
    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1)
    {
        string pick = Environment.GetEnvironmentVariable("NATIVE_GALLERY_PICK");
        callback(string.IsNullOrEmpty(pick) ? null : pick);
        return Permission.Granted;
    }
}
