// Stand-in for the Android in-app billing plug-in (GoogleIAB): a product as the store lists it.
public class GoogleSkuInfo
{
}
