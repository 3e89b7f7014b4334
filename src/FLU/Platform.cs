/*
 * Static bridge to an Android Java object that answers app and locale queries. The object is
 * created once, and each getter makes a fresh Java call that returns a string.
 */
using System;
using UnityEngine;

namespace FLU {
    public static class Platform {
        static AndroidJavaObject androidBinding;

        /// <summary>
        /// This runs on the first use of any member, so the first getter call pays for the JNI
        /// attach and object creation.
        /// </summary>
        static Platform () {
            AndroidJNI.AttachCurrentThread();

            androidBinding = new AndroidJavaObject("com.brinerex.FLU.FLUBinding");
        }

        public static String getAppID() {
            return androidBinding.Call<String>("getAppID");
        }

        public static String getAppVersion() {
            return androidBinding.Call<String>("getAppVersion");
        }

        public static String getLanguage() {
            return androidBinding.Call<String>("getLanguage");
        }

        public static String getCountry() {
            return androidBinding.Call<String>("getCountry");
        }
    }
}
