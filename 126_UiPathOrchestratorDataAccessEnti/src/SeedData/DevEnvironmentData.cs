/*
 * Maps fixed tenant names to fixed key strings, so seeded tenants and their admin users get the
 * same keys from run to run, and falls back to a freshly generated GUID for any other name. Both
 * lookups share one table. For a listed name, the tenant key and the admin user key carry the same
 * GUID value, once as text and once as a Guid.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    internal static class DevEnvironmentData
    {
        /// <summary>
        /// Returns the table entry as text. For an unlisted name such as "Default46", a new random
        /// GUID string is made, so two calls with that name give different keys. A null name makes
        /// the dictionary lookup throw ArgumentNullException.
        /// </summary>
        internal static string GetDefaultTenantKey(string defaultTenantName)
        {
            if (!DefaultTenantsKeys.TryGetValue(defaultTenantName, out var key))
                return Guid.NewGuid().ToString();
            return key;
        }

        /// <summary>
        /// Uses the same lookup as GetDefaultTenantKey but returns a Guid. The fallback Guid is
        /// generated independently, so for an unlisted name it will not match a fallback tenant key
        /// from the other method.
        /// </summary>
        internal static Guid GetDefaultTenantAdminUserKey(string defaultTenantName)
        {
            if (!DefaultTenantsKeys.TryGetValue(defaultTenantName, out var key))
                return Guid.NewGuid();
            // Parsing succeeds only while each table value is in the hyphenated GUID format; a
            // malformed entry would throw FormatException here.
            return new Guid(key);
        }

        /// <summary>
        /// The dictionary uses the default case-sensitive comparer, so "default1" is not found and
        /// falls back to a random key. Entries run from Default1 to Default45.
        /// </summary>
        private static Dictionary<string, string> DefaultTenantsKeys { get; } = new Dictionary<string, string>()
        {
            {"Default1", "48ad8025-853e-472f-8018-fab3db2f032e"},
            {"Default2", "ee79df7e-4a22-4296-9c71-a06c9fa68318"},
            {"Default3", "a25e0f7b-f033-4d08-a115-8af9d85a8a76"},
            {"Default4", "479fb492-a5a6-4aed-b3b6-55c9ffd2e787"},
            {"Default5", "0b6bb6c3-aca6-452b-af79-fdc27b105ad2"},
            {"Default6", "731bdad2-67e5-479e-88d4-09bf604e2d73"},
            {"Default7", "f60b4290-b256-4ab3-b32c-02300c5ad232"},
            {"Default8", "a283057c-3532-4141-a3a5-3cba16027a1f"},
            {"Default9", "ade1b1e3-571c-4bd2-a5aa-25bf18eeed6e"},
            {"Default10", "0c851dae-a1ed-493c-9a10-e9603e7907da"},
            {"Default11", "c3ce0619-5245-4fd5-8c18-c487f26e858e"},
            {"Default12", "1daffb40-fa95-4d25-809b-ce53f1757173"},
            {"Default13", "26823286-0e56-473d-9fb9-56d37d72558b"},
            {"Default14", "ed2d80a1-179e-45d9-9271-8a31767ec1f1"},
            {"Default15", "0c32e5d7-0ed2-4b66-9653-6f396f4332e3"},
            {"Default16", "c48125ab-b0d6-4a64-8219-cd68119afa4c"},
            {"Default17", "6c5bf3ee-8568-43a6-b82a-fe9ba713f1ce"},
            {"Default18", "1f0c07f5-f43c-4154-b232-39cec15e2a6f"},
            {"Default19", "8b7ebb8b-439f-427d-a8cc-742519a70ea5"},
            {"Default20", "39105c59-d1c3-4b0e-894d-b7a4d62a02d5"},
            {"Default21", "4c9cba38-bf97-4c96-b6f4-cbc79a9b8e30"},
            {"Default22", "7c711082-5087-428f-8784-cb3bf1f82c93"},
            {"Default23", "c2648402-66e1-4672-9d6b-1a93272209ad"},
            {"Default24", "13c8446a-f56c-4f7c-8353-a38e53b34135"},
            {"Default25", "3e9272b8-d539-414a-ad8e-d687be03aa8a"},
            {"Default26", "ac55baa4-6080-4bcb-a5be-dfbe75533201"},
            {"Default27", "4896860e-4b7f-44b4-abb1-2b2fe9c3773a"},
            {"Default28", "e01d0ede-1642-497d-ad58-216b72f0ebe4"},
            {"Default29", "a051415a-9d5f-4d12-bf30-1a0d4fdeb5ab"},
            {"Default30", "dcf282c8-e1b2-41b0-a7b1-31a09dbf0aa6"},
            {"Default31", "49cd2e0e-ab45-4078-bb2d-aa4e78288531"},
            {"Default32", "7f8c16c0-c513-48a3-91cd-4ea87d1b27d1"},
            {"Default33", "86e1015c-9ae9-449b-a705-1983bc4952df"},
            {"Default34", "5bb2ee90-1a52-497a-909b-2361d5761864"},
            {"Default35", "af4aa7ba-8a69-46cb-9adb-33548f62da9a"},
            {"Default36", "1d80ffae-69f6-4f93-8196-efae72cacf2e"},
            {"Default37", "b9b970e9-a089-4931-a3ab-d40a44a6b864"},
            {"Default38", "4ea2f2f5-eb3e-4e85-aa5c-983a1136674b"},
            {"Default39", "44b91534-9704-4365-9688-895a31e515c7"},
            {"Default40", "fa6df284-2e60-4c3e-84f3-73ac8525296d"},
            {"Default41", "568d02a9-a3bf-4a9d-9bef-bd71375c5c90"},
            {"Default42", "82cfaf45-7db7-42fa-97e6-966946feb96c"},
            {"Default43", "6bf8c675-18c8-4d1b-b4c4-97745094c76f"},
            {"Default44", "00e700a3-4c2f-4886-823b-e107839f06b8"},
            {"Default45", "4fb1c632-1c07-446d-99fe-d34b4f58de46"},
        };
    }
}
