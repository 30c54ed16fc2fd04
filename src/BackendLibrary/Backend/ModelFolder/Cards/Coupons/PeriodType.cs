/*
 * Coupon period kinds: a plain interval, or chosen days of the week.
 */
namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons {
	public enum PeriodType {
		Interval = 0,
		DaysOfWeek = 1
	}
}
