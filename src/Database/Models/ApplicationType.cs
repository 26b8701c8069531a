/*
 * Enum of application types, numbered 0 to 2 in declaration order.
 */
namespace PelneRel.Database.Models;

public enum ApplicationType
{
	Sellasist,
	Apilo,
    Shoper
}
