{"material": {"Content": [
{"Id": "1", "Parameter": {"Id": "1", "WeaponType": "步槍", "ParamOptions": [{"Option": "傷害力", "Levels": [{"Level": 1, "Gold": 200, "Count": 2}, {"Level": 2, "Gold": 400, "Count": 3}]}]}}
]}}
