/*
 * Carries the server's reason a user can't be disabled, with Motif as its message.
 */
using Dravotra.EditUser.Lib.Abstractions.Dtos;

namespace Dravotra.EditUser.Lib.Abstractions.Exceptions;

public class CantDisableUserException(CantDisableUser cantDisableUser) : Exception(cantDisableUser.Motif)
{
    public CantDisableUser CantDisableUser { get; } = cantDisableUser;
}
