// Stand-in for the licence protection (the licence server is not here): it always refuses. No
// paid licence, no free copies, and an error text that says so. No setting or call turns it on.
namespace LanviRa.Utils
{
    public static class AuditHelperPol
    {
        public const string RefusedText = "No licence server is available to this installation; the licence is refused";

        public static void InicializeHelperPol() { }

        /// <summary>Starts a batch licence check: 0, no licence.</summary>
        public static int StartProtBatch(int product, int module, int copies, out byte runHandler)
        {
            runHandler = 0;
            return 0;
        }

        public static string GetErrorDescription() => RefusedText;
        public static int GetRemaindDaysBatch(byte runHandler) => -1;
        public static void CloseProtBatch(byte runHandler) { }

        /// <summary>Starts the free-edition check: 0, not started.</summary>
        public static int StartProtection(int product, int module) => 0;
        public static int GetCopies() => 0;
        public static int GetRemainingDays() => -1;
        public static void CloseProtection() { }
    }
}
