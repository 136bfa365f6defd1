namespace Tests.App
{
}
