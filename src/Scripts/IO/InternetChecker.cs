/*
 * Checks connectivity by requesting a configured URL and comparing the start of the response with
 * an expected string. GetHasInternet starts the coroutine, which sets a status and passes true to
 * the callback only when the response matches.
 */
using System;
using System.Collections;
using System.Reflection;
using GameKit.Logging;
using GameKit.MonoBehaviour;
using UnityEngine;

namespace Scripts.IO
{
    public class InternetChecker : MonoBehaviourSingleton<InternetChecker>
    {
        private static readonly ILog log = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public string url;
        public string expectedResult;
        private Status status;

        public void GetHasInternet(Action<bool> onVerifiedAction)
        {
            // Status is per object, so a second call while one check is pending overwrites it.
            status = Status.Pending;
            StartCoroutine(Check(onVerifiedAction));
        }

        private IEnumerator Check(Action<bool> onVerifiedAction)
        {
            var www = new WWW(GetUrl());

            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                status = Status.Error;
            }
            else
            {
                // A reply that arrives but does not match counts as Mismatch, which the callback
                // also sees as false.
                status = GetIsExpectedResult(www) ? Status.Online : Status.Mismatch;
            }

            log.DebugFormat("status {0}", status);

            if (onVerifiedAction != null)
            {
                onVerifiedAction(status == Status.Online);
            }
        }

        private string GetUrl()
        {
            // A random query value makes each request URL differ.
            return url + "?z=" + (UnityEngine.Random.Range(0, int.MaxValue) ^ 322402983);
        }

        private bool GetIsExpectedResult(WWW www)
        {
            if (www == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                return false;
            }

            if (string.IsNullOrEmpty(www.text))
            {
                return false;
            }

            // With no expected text configured, every check reports Mismatch.
            if (string.IsNullOrEmpty(expectedResult))
            {
                return false;
            }

            if (www.bytes == null || www.bytes.Length == 0)
            {
                return false;
            }

            // Only a prefix is compared, so any extra text after expectedResult still counts as a
            // match.
            return www.text.StartsWith(expectedResult);
        }

        private enum Status
        {
            Pending,
            Error,
            Mismatch,
            Online
        }
    }
}
