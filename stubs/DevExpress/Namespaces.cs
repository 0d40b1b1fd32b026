// Part of the DevExpress stand-in: every namespace that the pages import exists, with one internal type each.
namespace DevExpress.Data { internal class Marker { } }
namespace DevExpress.Data.Filtering { internal class Marker { } }
namespace DevExpress.Data.Linq { internal class Marker { } }
namespace DevExpress.Data.Linq.Helpers { internal class Marker { } }
namespace DevExpress.Data.PLinq { internal class Marker { } }
namespace DevExpress.Data.PLinq.Helpers { internal class Marker { } }
namespace DevExpress.PivotGrid { internal class Marker { } }
namespace DevExpress.PivotGrid.WebForms { internal class Marker { } }
namespace DevExpress.Web.ASPxClasses { internal class Marker { } }
namespace DevExpress.Web.ASPxPopupControl { internal class Marker { } }
namespace DevExpress.Web.ASPxHtmlEditor { internal class Marker { } }
