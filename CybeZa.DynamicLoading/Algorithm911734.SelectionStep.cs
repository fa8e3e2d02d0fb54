namespace CybeZa.DynamicLoading {
	public partial class Algorithm911734 {
		/// <summary>
		/// Шаг выбора: форма, которая показывается, и подсказки на ней
		/// </summary>
		enum SelectionStep {
			Document,
			Container,
			StoragePlace
		}
	}
}
