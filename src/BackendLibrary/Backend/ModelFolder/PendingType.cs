/*
 * Kinds of pending item, with implicit values 0 to 3 in declaration order.
 */
namespace BackendLibrary.Backend.ModelFolder
{
	public enum PendingType
	{
		Present,
		BonusCard,
		DiscountCard,
		PayWithPointsCard
	}
}
