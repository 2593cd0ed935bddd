/*
 * Holds four keys, for an applicant, its primary applicant and the contact of each, set only in
 * the constructor; the private setters keep every instance unchanged after it is created.
 */
namespace CDRCommonApplet
{
    public sealed class ApplicantInfo
    {
        public int ApplicantKey { get; private set; }
        public int PrimaryApplicantKey { get; private set; }
        public int ApplicantContactKey { get; private set; }
        public int PrimaryApplicantContactKey { get; private set; }

        public ApplicantInfo(int applicantKey, int primaryApplicantKey, int applicantContactKey, int primaryApplicantContactKey)
        {
            this.ApplicantKey = applicantKey;
            this.PrimaryApplicantKey = primaryApplicantKey;
            this.ApplicantContactKey = applicantContactKey;
            this.PrimaryApplicantContactKey = primaryApplicantContactKey;
        }
    }
}
