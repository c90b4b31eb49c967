/*
 * Stand-in for the rest of the Android and Java platform types the library names: UUID, bitmap
 * options, public storage (a folder on this machine, ANDROID_STUB_STORAGE or the temp folder),
 * and the namespaces its using lines name but whose types it never calls (a namespace needs a type
 * to be seen by another assembly, so each holds an empty internal one).
 */
using System;

namespace Java.Util
{
    public class UUID
    {
        private readonly Guid value;

        private UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = path;
        }

        public string AbsolutePath { get; }
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public static string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string storage = Settings.Get("ANDROID_STUB_STORAGE") ?? System.IO.Path.GetTempPath();
            return new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(storage, type)).FullName);
        }
    }
}

namespace Android.Graphics
{
    public class BitmapFactory
    {
        public class Options
        {
        }
    }
}

namespace Android.Content { internal static class Namespace { } }
namespace Android.Content.Res { internal static class Namespace { } }
namespace Android.Graphics.Pdf { internal static class Namespace { } }
namespace Android.Print { internal static class Namespace { } }
namespace Android.Runtime { internal static class Namespace { } }
namespace Android.Text { internal static class Namespace { } }
namespace Android.Util { internal static class Namespace { } }
namespace Android.Views { internal static class Namespace { } }
namespace Android.Widget { internal static class Namespace { } }
namespace Java.Nio { internal static class Namespace { } }
namespace Java.Nio.Charset { internal static class Namespace { } }
namespace Java.Text { internal static class Namespace { } }
