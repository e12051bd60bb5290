using System;
using System.Collections;
using System.Runtime.InteropServices;


namespace NetFwTypeLib
{
	//Exposes enumeration of IP protocol types.
	[TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_PROTOCOL_")]
	public enum NET_FW_IP_PROTOCOL_
	{
        //Transmission Control Protocol (TCP), 
        NET_FW_IP_PROTOCOL_TCP = 6,
        //User Datagram Protocol (UDP), 
		NET_FW_IP_PROTOCOL_UDP = 17,
        //Any IP protocol, 
		NET_FW_IP_PROTOCOL_ANY = 256,

    }

    //Exposes the methods and properties that are required to 
    //represent a system-level firewall policy.
	[ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwPolicy
    {
        //Gets the current firewall profile.
        INetFwProfile CurrentProfile
        {
			// Only the members this program uses are declared. Each DispId must match the firewall
			// COM library or the call reaches a different member.
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
    }

    //Exposes the management object that is used to add and remove an application to and from the Windows Firewall exception list.
	[ComImport, TypeIdentifier, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwMgr
    {
        //Gets the INetFwPolicy object that holds the firewall policy settings of the local computer.
        INetFwPolicy LocalPolicy
        {
            //Attempts to get the policy.
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
    }

    //Exposes an open port in the firewall.
	[ComImport, TypeIdentifier, Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwOpenPort
	{
        //Gets or sets the name of the open port.
        string Name
        {
			// Name, Port and Enabled use DispIds 1, 4 and 7. The gaps are members of the COM
			// interface that are not declared here.
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

        //Gets the port number that is used by the open port.
        int Port
        {
			// The setter must be declared so the port number can be set before the port is added,
			// even though the comment above mentions only reading.
			[DispId(4)]
			get;
			[DispId(4)]
			[param: In]
			set;
		}

        //Gets a value that indicates whether the open port is enabled.
        bool Enabled
        {
			// Getter and setter share DispId 7 as the get and put sides of a single COM property.
			[DispId(7)]
			get;
			[DispId(7)]
			[param: In]
			set;
		}
	}

    //Exposes a collection of ports that are open in a firewall.
	[ComImport, TypeIdentifier, Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INetFwOpenPorts : IEnumerable
	{
        //Adds a new port to the collection.
		[DispId(2)]
		void Add([In, MarshalAs(UnmanagedType.Interface)] INetFwOpenPort Port);
        //Removes a port from the collection based on the specified port number and IP protocol.
		[DispId(3)]
		void Remove([In] int portNumber, [In] NET_FW_IP_PROTOCOL_ ipProtocol);
	}

    //Exposes the properties and methods that are required to retrieve or make changes to the firewall settings on a specified firewall profile.
	[ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwProfile
    {
        //Gets the collection of ports that are globally open for the firewall profile.
        INetFwOpenPorts GloballyOpenPorts
        {
			// Ports added here are opened for every application under this profile, not only for
			// one program.
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
