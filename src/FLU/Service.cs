/*
 * Runs one WWW request at a time on a MonoBehaviour, using two coroutines. One waits for the
 * request to finish and the other polls a real-time deadline. The running flag, the didTimeOut
 * flag and identity checks on the shared www field let only one of them report an outcome, through
 * OnFailed or OnData. Those virtual hooks raise the Failed and Data events, and subclasses
 * override them. By default the component destroys itself after a result, a timeout or a Cancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace FLU {
    public abstract class Service: MonoBehaviour {

        bool running;
        bool didTimeOut;
        WWW www;

        public float timeout = 30f;
        public bool destroyWhenFinished = true;

        public delegate void DataHandler(byte[] data);
        public delegate void FailedHandler(string error);

        public event DataHandler Data;
        public event FailedHandler Failed;

        public void Awake() {
            DontDestroyOnLoad(this);
        }

        public void Execute(string requestURL)
        {
            // A second Execute while a request is in flight is logged and ignored, and no event is
            // raised for it.
            if (running) {
                Debug.LogError("Service is already running.");
                return;
            }

            running = true;
            didTimeOut = false;

            www = new WWW(requestURL);

            StartCoroutine(WaitForRequest(www));
            StartCoroutine(WaitForTimeout());

        }

		/// <summary>
		/// Same flow as the URL-only overload, but the request is posted with the form's fields.
		/// </summary>
		public void Execute(string requestURL, WWWForm form)
		{
			if (running) {
                Debug.LogError("Service is already running.");
                return;
            }

            running = true;
            didTimeOut = false;

            www = new WWW(requestURL, form);

            StartCoroutine(WaitForRequest(www));
            StartCoroutine(WaitForTimeout());
		}

        /// <summary>
        /// Cancel only acts while running and raises no event itself. Destroy takes effect at the
        /// end of the frame, so the timeout path can still call OnFailed right after this.
        /// </summary>
        public void Cancel() {
            if (running) {
                running = false;
                www.Dispose();
                www = null;

                if(destroyWhenFinished){
                  Destroy(this);
                }
            }
        }

        public Boolean IsRunning() {
            return running;
        }

        public float progress {
            get { return www.progress; }
        }

        /// <summary>
        /// The loop checks the deadline once per frame using real time, which ignores
        /// Time.timeScale. If it starts at 100 s with timeout 30, the first frame at 130 s or later
        /// sets didTimeOut, exits without yielding, cancels and reports "Request timed out".
        /// </summary>
        IEnumerator WaitForTimeout() {

            float timeoutTime = Time.realtimeSinceStartup + timeout;
            WWW request = www;

            while (running && !didTimeOut && www == request && !www.isDone) {

                didTimeOut = Time.realtimeSinceStartup >= timeoutTime;

                if (!didTimeOut) {
                    yield return 0;
                }
            }

            if (didTimeOut) {
                Cancel();
                OnFailed("Request timed out");
            }
        }

        /// <summary>
        /// The parameter shadows the field on purpose. The this.www == www test drops results from
        /// a request that was cancelled or replaced, and !didTimeOut keeps a late response from
        /// reporting after a timeout failure.
        /// </summary>
        IEnumerator WaitForRequest(WWW www) {
            yield return www;

            if (!didTimeOut && this.www == www) {
                // running is cleared before the callbacks, so handlers see IsRunning() as false.
                running = false;

                // A null error counts as success, and the raw response bytes are passed on.
                if (www.error != null) {
                    OnFailed(www.error);
                } else {
                    OnData(www.bytes);
                }

                if(destroyWhenFinished){
                  Destroy(this);
                }
            }
        }

        protected virtual void OnData(byte[] data)
        {
            if (Data != null)
            {
                Data(data);
            }
        }

        protected virtual void OnFailed(string error)
        {
            if (Failed != null)
            {
                Failed(error);
            }
        }
    }
}
