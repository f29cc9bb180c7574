namespace Res
{
}
