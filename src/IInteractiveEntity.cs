/// <summary>
/// Marks the components of world entities (constructions, placeholders, creatures) that block the
/// placement of a new construction on their spot.
/// </summary>
public interface IInteractiveEntity
{
}
