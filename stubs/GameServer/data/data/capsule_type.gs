{"capsule_type": {"Content": [
{"Id": "1", "Icon": "capsule_1", "MachineGroup": "normal", "MachineName": "capsule_free", "MachineID": 1, "VIPLevel": 0, "MachineType": "一般", "Currency": "金幣", "Cost": 0, "FreeDraw": 1, "FreeDrawCD": 86400, "StartDate": "", "EndDate": ""},
{"Id": "2", "Icon": "capsule_1", "MachineGroup": "normal", "MachineName": "capsule_x1", "MachineID": 2, "VIPLevel": 0, "MachineType": "一般", "Currency": "金幣", "Cost": 100, "FreeDraw": 0, "FreeDrawCD": 0, "StartDate": "", "EndDate": ""},
{"Id": "3", "Icon": "capsule_1", "MachineGroup": "normal", "MachineName": "capsule_x10", "MachineID": 3, "VIPLevel": 0, "MachineType": "一般", "Currency": "金幣", "Cost": 900, "FreeDraw": 0, "FreeDrawCD": 0, "StartDate": "", "EndDate": ""}
]}}
