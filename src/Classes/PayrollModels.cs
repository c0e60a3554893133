/*
 * Row and settings types of the monthly payroll. PayrollManager fills PayrollStaffRow field by
 * field and prices it; gross, deduction and net pay and the display texts are derived from the
 * stored parts on every read. AttendanceBonusSettings holds the perfect-attendance bonus and the
 * late grace, with the defaults used when the setting rows are missing.
 */
namespace ObtaFen.Net.Classes
{
    /// <summary>スタッフ別の月次給与明細行</summary>
    public class PayrollStaffRow
    {
        public int StaffId { get; set; }
        public string StaffName { get; set; } = string.Empty;
        /// <summary>0=自店／1=応援</summary>
        public int StaffType { get; set; }
        public string HomeShopName { get; set; } = string.Empty;
        public string StaffTypeLabel => StaffType != 1 ? "自店"
            : (string.IsNullOrWhiteSpace(HomeShopName) ? "応援（ヘルプ）" : "応援（" + HomeShopName + "）");

        // 従業員マスターの単価
        public int HourlyWage { get; set; }
        public bool NightPremiumEnabled { get; set; } = true;
        public int TransportDaily { get; set; }
        /// <summary>源泉税率（%×100）</summary>
        public int TaxRateX100 { get; set; }
        public int WelfareFeeDaily { get; set; }

        // 手動調整
        public int ManualAllowance { get; set; }
        public int ManualDeduction { get; set; }
        public string AdjustMemo { get; set; } = string.Empty;

        // 勤怠
        public int WorkDays { get; set; }
        public int TotalMinutes { get; set; }
        public int NightMinutes { get; set; }
        public int ScheduledShiftDays { get; set; }
        public int LateCount { get; set; }
        public int LateTotalMinutes { get; set; }
        public int AbsentCount { get; set; }

        // キャストバック
        public int NominationBack { get; set; }
        public int DrinkBack { get; set; }
        public int BottleBack { get; set; }
        public int BackTotal { get; set; }

        // 計算結果
        public int BaseWage { get; set; }
        public int NightAllowance { get; set; }
        public int TransportTotal { get; set; }
        public int WelfareTotal { get; set; }
        public int PerfectAttendanceBonus { get; set; }
        public int WithholdingTax { get; set; }

        /// <summary>総支給額（交通費を含む）</summary>
        public int GrossPay => BaseWage + NightAllowance + BackTotal + TransportTotal + PerfectAttendanceBonus + ManualAllowance;
        /// <summary>控除合計</summary>
        public int TotalDeduction => WithholdingTax + WelfareTotal + ManualDeduction;
        /// <summary>差引支給額</summary>
        public int NetPay => GrossPay - TotalDeduction;

        public string WorkTimeText => FormatMinutes(TotalMinutes);
        public string NightTimeText => FormatMinutes(NightMinutes);
        public string LateAbsentSummary => string.Format("遅{0}/欠{1}", LateCount, AbsentCount);

        /// <summary>分を「H:MM」に整形する（例: 300 → 5:00）。</summary>
        public static string FormatMinutes(int minutes)
        {
            if (minutes < 0) minutes = 0;
            return string.Format("{0}:{1:00}", minutes / 60, minutes % 60);
        }
    }

    /// <summary>皆勤手当の自動付与と遅刻判定の設定</summary>
    public class AttendanceBonusSettings
    {
        public bool PerfectBonusEnabled { get; set; } = false;
        public int PerfectBonusAmount { get; set; } = 10000;
        public int PerfectBonusMinDays { get; set; } = 20;
        public int LateGraceMinutes { get; set; } = 5;
    }
}
