// Stand-in for Plugin.Fingerprint (CrossFingerprint, Abstractions: IFingerprint,
// AuthenticationRequestConfiguration, FingerprintAuthenticationResult[Status]). The sensor is the
// device's: AuthenticateAsync waits, its request readable in FingerprintImplementation.PendingRequest,
// until the host answers with FingerprintImplementation.Answer(status).
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        Failed,
        Canceled
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }
}

namespace Plugin.Fingerprint
{
    public class FingerprintImplementation : IFingerprint
    {
        TaskCompletionSource<FingerprintAuthenticationResult> _answer;

        public AuthenticationRequestConfiguration PendingRequest { get; private set; }

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
        {
            _answer = new TaskCompletionSource<FingerprintAuthenticationResult>();
            PendingRequest = authRequestConfig;
            return _answer.Task;
        }

        // Host: the user's answer at the sensor. Returns false when no request is waiting.
        public bool Answer(FingerprintAuthenticationResultStatus status)
        {
            if (PendingRequest == null)
                return false;
            PendingRequest = null;
            return _answer.TrySetResult(new FingerprintAuthenticationResult { Status = status });
        }
    }

    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new FingerprintImplementation();

        // The Android prompt needs the activity; there is no prompt here.
        public static void SetCurrentActivityResolver(Func<object> resolver)
        {
        }
    }
}
