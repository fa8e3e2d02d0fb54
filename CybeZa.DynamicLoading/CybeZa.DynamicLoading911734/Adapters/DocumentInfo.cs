/*
 * Exposes document values as typed getters, each read by key through the base adapter from the
 * caller given at construction; only GetDescription passes a default, string.Empty.
 */
using CybeZa.Core;
using CybeZa.Core.Adapters;

namespace CybeZa.DynamicLoading911734.Adapters {
	/// <summary>
	/// Класс, в котором четко определены используемые на данном алгоритме входные пересланные с предыдущих форм или SQL
	/// параметры
	/// </summary>
	public class DocumentInfo : ParameterableAdapterBase {

		#region Параметры пересылки
		private readonly string dYDocumentInfoId 		= "DYDOCUMENTINFOID";
		private readonly string documentNumber			= "DOCUMENTNUMBER";
		private readonly string documentStatus			= "DOCUMENTSTATUS";
		private readonly string documentWarehouse		= "DOCUMENTWAREHOUSE";
		#endregion

		/// <summary>
		/// Algorithm911734 passes its document selection form here, so values come from the chosen
		/// document.
		/// </summary>
		internal DocumentInfo(IParameterable caller) : base(caller) {}

		#region Тоже тяжелые реализации полей
		internal int 	GetStatus()					=> 					GetParameterValue<int >	(dYDocumentInfoId);
		internal string GetDescription()			=> 					GetParameterValue<string>(documentNumber, string.Empty);
		internal int 	GetSectionId()				=> 					GetParameterValue<int   >(documentStatus);
		internal int 	GetWarehouseId()			=> 					GetParameterValue<int   >(documentWarehouse);
		#endregion
	}
}
