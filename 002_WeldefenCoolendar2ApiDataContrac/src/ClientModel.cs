namespace Weldefen.Coolendar2Api.DataContracts.ClientModel
{
    // SignInResult.cs imports this namespace, which holds no types in this assembly.
}
