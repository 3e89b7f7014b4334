/*
 * Builds request URL strings from a scheme chosen by useSSL, a host, an optional port, a path and
 * URL-escaped query parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace FLU {
    public class RequestFactory {

        public string host;
        public int port;
        public bool useSSL;

        public RequestFactory(string host) {
            this.host = host;
            // useSSL stays false here, so this constructor gives plain http on port 80 until the
            // field is changed.
            this.port = 80;
        }

        public RequestFactory(string host, int port) {
            this.host = host;
            this.port = port;
        }

        public string BuildRequest(string path, Dictionary<string, string> parameters) {

            StringBuilder request = new StringBuilder();

            if (this.useSSL) {
                request.Append("https://");
            } else {
                request.Append("http://");
            }

            request.Append(this.host);

            if (this.port != 80) {
                request.Append(":" + this.port.ToString());
            }

            // The path is appended exactly as given, so host "h" and path "api" run together as
            // "hapi"; paths need a leading '/'.
            request.Append(path);

            // The first pair gets '?' and later ones '&', so {a:1, b:2} becomes "?a=1&b=2" in the
            // dictionary's enumeration order. An empty dictionary adds no '?'.
            Boolean firstParam = true;
            foreach (KeyValuePair<string, string> kvp in parameters) {

                String div = "&";

                if (firstParam) {
                    div = "?";
                    firstParam = false;
                }

                request.Append(div + WWW.EscapeURL(kvp.Key) + "=" + WWW.EscapeURL(kvp.Value));
            }

            return request.ToString();
        }

    }
}
