/*
 * Namespaces that FormItemMaintenance imports and that hold no types of their own.
 */
namespace ObtaFen.Net.ShortcutKey { }

namespace ObtaFen.Net.Classes.Controls.ExtendedListView { }
