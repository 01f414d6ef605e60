/*
 * Plain data classes for GPU, operating system, device, app and SDK-version details, with no
 * behaviour of their own. Each is marked Serializable and exposes only public fields, so a
 * serializer that works from field names writes these snake_case names as they are, and renaming a
 * field changes its key.
 */
using System;
using UnityEngine;

namespace Sentry
{
    // https://docs.sentry.io/development/sdk-dev/interfaces/gpu/
    [Serializable]
    public class Gpu
    {
        public string name;
        public int id;
        public string vendor_id;
        public string vendor_name;
        /// <summary>
        /// Held as an int here, while the Device memory size is a long.
        /// </summary>
        public int memory_size;
        public string api_type;
        public bool multi_threaded_rendering;
        public string version;
        public string npot_support;
    }

    // https://docs.sentry.io/development/sdk-dev/interfaces/os/
    [Serializable]
    public class OperatingSystem
    {
        public string name;
        public string version;
        public string raw_description;
        // These fields are implemented as a string,
        // because sentry wants different semantics for it various platforms.
        public string build;
        public string kernel_version;
    }

    // https://docs.sentry.io/development/sdk-dev/interfaces/device/
    [Serializable]
    public class Device
    {
        public string name;
        public string family;
        public string model;
        public string model_id;
        public string arch;
        public string cpu_description;
        public float battery_level;
        public string battery_status;
        public string orientation;
        public bool simulator;
        public long memory_size;
        /// <summary>
        /// Nullable, so an unknown boot time can stay null instead of holding a default date.
        /// </summary>
        public DateTimeOffset? boot_time;
        public string timezone;
        public string device_type;
    }

    // https://docs.sentry.io/development/sdk-dev/interfaces/app/
    [Serializable]
    public class App
    {
        public string app_identifier;
        public string app_start_time;
        public string device_app_hash;
        public string build_type;
        public string app_name;
        public string app_version;
        public string app_build;
    }

    // Data-structure for serializing SDK version information.
    [Serializable]
    public class SdkVersion
    {
        /// <summary>
        /// These are field initializers, so every new instance starts with this name and version
        /// unless they are overwritten.
        /// </summary>
        public string name = "sentry.unity.lite";
        public string version = "0.0.5";
    }
}
