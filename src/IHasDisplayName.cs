/*
 * Read-only display name for anything that shows a label.
 */
namespace SOLRETOR {
    public interface IHasDisplayName {
		string DisplayName {get;}
    }
}
