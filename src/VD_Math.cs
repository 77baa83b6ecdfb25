// Namespace imported by some physics scripts (using VD_Math;); none of them uses a type from it.
namespace VD_Math
{
}
